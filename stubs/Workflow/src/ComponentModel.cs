// Stand-in for the workflow engine (System.Workflow.ComponentModel); Mono ships only empty
// placeholders for it. A plain single-threaded engine with the real API names, only the members
// that the project's code calls.
namespace System.Workflow.ComponentModel
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Workflow.Runtime;

    public enum ActivityExecutionStatus { Initialized, Executing, Canceling, Closed }

    public sealed class DependencyProperty
    {
        public string Name { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            // Ignores the property and owner types and keeps only the name, under which Activity
            // stores values, so properties with the same name on different owners share one slot;
            // the real engine keeps each registered property distinct.
            return new DependencyProperty { Name = name };
        }
    }

    /// <summary>Binds a property to the member named by Path on the activity whose Name is Name.</summary>
    public class ActivityBind
    {
        public string Name { get; set; }
        public string Path { get; set; }

        private object Target(Activity from, out MemberInfo member)
        {
            Activity root = from;
            while (root.Parent != null) root = root.Parent;
            Activity target = root.Name == Name ? root : root.Descendants().First(a => a.Name == Name);
            // Path names a single member here; the real ActivityBind also follows dotted paths.
            member = target.GetType().GetMember(Path, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)[0];
            return target;
        }

        public object GetRuntimeValue(Activity activity)
        {
            MemberInfo m;
            object target = Target(activity, out m);
            return m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target, null);
        }

        public void SetRuntimeValue(Activity activity, object value)
        {
            MemberInfo m;
            object target = Target(activity, out m);
            if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value, null);
        }
    }

    public abstract class ActivityCondition
    {
        public abstract bool Evaluate(Activity activity, IServiceProvider provider);
    }

    public class Activity
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private Dictionary<string, ActivityBind> bindings = new Dictionary<string, ActivityBind>();
        internal Action<Activity> closed;

        public string Name { get; set; }
        public string Description { get; set; }
        public CompositeActivity Parent { get; internal set; }
        public ActivityExecutionStatus ExecutionStatus { get; internal set; }

        public void SetBinding(DependencyProperty property, ActivityBind bind)
        {
            bindings[property.Name] = bind;
        }

        public object GetValue(DependencyProperty property)
        {
            ActivityBind bind;
            if (bindings.TryGetValue(property.Name, out bind)) return bind.GetRuntimeValue(this);
            object value;
            return values.TryGetValue(property.Name, out value) ? value : null;
        }

        public void SetValue(DependencyProperty property, object value)
        {
            ActivityBind bind;
            if (bindings.TryGetValue(property.Name, out bind)) bind.SetRuntimeValue(this, value);
            else values[property.Name] = value;
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        protected internal virtual ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        internal virtual IEnumerable<Activity> Descendants()
        {
            yield break;
        }

        /// <summary>A fresh copy for one replicator instance; event handlers stay wired.</summary>
        internal virtual Activity Clone()
        {
            Activity copy = (Activity)MemberwiseClone();
            copy.values = new Dictionary<string, object>(values);
            copy.ExecutionStatus = ActivityExecutionStatus.Initialized;
            return copy;
        }
    }

    public class ActivityCollection : Collection<Activity>
    {
        internal CompositeActivity Owner;

        protected override void InsertItem(int index, Activity item)
        {
            item.Parent = Owner;
            base.InsertItem(index, item);
        }
    }

    public class CompositeActivity : Activity
    {
        public CompositeActivity()
        {
            Activities = new ActivityCollection { Owner = this };
        }

        public ActivityCollection Activities { get; private set; }
        /// <summary>
        /// Only stored: children can be added whether or not it is set, unlike the real
        /// CompositeActivity, which throws.
        /// </summary>
        protected bool CanModifyActivities { get; set; }

        internal override IEnumerable<Activity> Descendants()
        {
            return Activities.SelectMany(a => new[] { a }.Concat(a.Descendants()));
        }

        internal override Activity Clone()
        {
            CompositeActivity copy = (CompositeActivity)base.Clone();
            copy.Activities = new ActivityCollection { Owner = copy };
            foreach (Activity child in Activities) copy.Activities.Add(child.Clone());
            return copy;
        }

        /// <summary>Cancels the children still running.</summary>
        protected internal override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in Activities.Where(a => a.ExecutionStatus == ActivityExecutionStatus.Executing))
                executionContext.CancelActivity(child);
            return ActivityExecutionStatus.Closed;
        }
    }

    public sealed class ActivityExecutionContext : IServiceProvider
    {
        private readonly WorkflowInstance instance;

        internal ActivityExecutionContext(Activity activity, WorkflowInstance instance)
        {
            Activity = activity;
            this.instance = instance;
        }

        public Activity Activity { get; private set; }

        public object GetService(Type serviceType)
        {
            return instance.GetService(serviceType);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        /// <summary>Runs a child; when it closes, onClosed is called with it.</summary>
        public void ExecuteActivity(Activity activity, Action<Activity> onClosed)
        {
            // Takes the close callback directly; the real context takes only the activity and
            // reports the close through a status-change subscription.
            activity.ExecutionStatus = ActivityExecutionStatus.Executing;
            activity.closed = onClosed;
            instance.Post(() =>
            {
                if (activity.Execute(new ActivityExecutionContext(activity, instance)) == ActivityExecutionStatus.Closed)
                    new ActivityExecutionContext(activity, instance).CloseActivity();
            });
        }

        public void CancelActivity(Activity activity)
        {
            // Marks the child closed once Cancel returns, whatever it returns, and never runs the
            // child's close callback; the real engine waits for the child to close and then
            // notifies the parent.
            activity.ExecutionStatus = ActivityExecutionStatus.Canceling;
            activity.Cancel(new ActivityExecutionContext(activity, instance));
            activity.ExecutionStatus = ActivityExecutionStatus.Closed;
        }

        public void CloseActivity()
        {
            if (Activity.ExecutionStatus != ActivityExecutionStatus.Executing) return;
            Activity.ExecutionStatus = ActivityExecutionStatus.Closed;
            if (Activity.closed != null) instance.Post(() => Activity.closed(Activity));
        }
    }

    public interface IActivityEventListener<T> where T : EventArgs
    {
        void OnEvent(object sender, T e);
    }
}
