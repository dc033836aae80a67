// Stand-in for the workflow engine's activities (System.Workflow.Activities): sequences, the
// replicator, code and rule conditions, with the real API names.
namespace System.Workflow.Activities
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Workflow.ComponentModel;

    public enum ExecutionType { Sequence, Parallel }

    [Serializable]
    public class ExternalDataEventArgs : EventArgs
    {
        public ExternalDataEventArgs() { }

        public ExternalDataEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; set; }
    }

    public class ConditionalEventArgs : EventArgs
    {
        public bool Result { get; set; }
    }

    public class CodeCondition : ActivityCondition
    {
        public event EventHandler<ConditionalEventArgs> Condition;

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            ConditionalEventArgs e = new ConditionalEventArgs();
            if (Condition != null) Condition(activity, e);
            return e.Result;
        }
    }

    /// <summary>Runs its children one after another.</summary>
    public class SequenceActivity : CompositeActivity
    {
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return RunFrom(0, executionContext);
        }

        private ActivityExecutionStatus RunFrom(int index, ActivityExecutionContext executionContext)
        {
            if (index >= Activities.Count) return ActivityExecutionStatus.Closed;
            executionContext.ExecuteActivity(Activities[index], child =>
            {
                if (ExecutionStatus == ActivityExecutionStatus.Executing && RunFrom(index + 1, executionContext) == ActivityExecutionStatus.Closed)
                    executionContext.CloseActivity();
            });
            return ActivityExecutionStatus.Executing;
        }
    }

    public class SequentialWorkflowActivity : SequenceActivity
    {
    }

    public class ReplicatorChildEventArgs : EventArgs
    {
        public ReplicatorChildEventArgs(object instanceData, Activity activity)
        {
            InstanceData = instanceData;
            Activity = activity;
        }

        public object InstanceData { get; private set; }
        public Activity Activity { get; private set; }
    }

    /// <summary>
    /// Runs a fresh clone of its template child for each entry of InitialChildData, one at a time
    /// or all at once, until every child has completed or UntilCondition holds.
    /// </summary>
    public class ReplicatorActivity : CompositeActivity
    {
        public static readonly DependencyProperty ExecutionTypeProperty = DependencyProperty.Register("ExecutionType", typeof(ExecutionType), typeof(ReplicatorActivity));
        public static readonly DependencyProperty InitialChildDataProperty = DependencyProperty.Register("InitialChildData", typeof(IList), typeof(ReplicatorActivity));

        private List<Activity> running = new List<Activity>();
        private int next;

        public event EventHandler Initialized;
        public event EventHandler<ReplicatorChildEventArgs> ChildInitialized;
        public event EventHandler<ReplicatorChildEventArgs> ChildCompleted;

        public ExecutionType ExecutionType
        {
            get { return (ExecutionType)(GetValue(ExecutionTypeProperty) ?? ExecutionType.Sequence); }
            set { SetValue(ExecutionTypeProperty, value); }
        }

        public IList InitialChildData
        {
            get { return (IList)GetValue(InitialChildDataProperty); }
            set { SetValue(InitialChildDataProperty, value); }
        }

        public ActivityCondition UntilCondition { get; set; }

        internal override Activity Clone()
        {
            ReplicatorActivity copy = (ReplicatorActivity)base.Clone();
            copy.running = new List<Activity>();
            return copy;
        }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            running.Clear();
            next = 0;
            if (Initialized != null) Initialized(this, EventArgs.Empty);
            if (Until(executionContext)) return ActivityExecutionStatus.Closed;
            StartNext(executionContext);
            return running.Count == 0 ? ActivityExecutionStatus.Closed : ActivityExecutionStatus.Executing;
        }

        protected internal override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in running.ToArray()) executionContext.CancelActivity(child);
            running.Clear();
            return ActivityExecutionStatus.Closed;
        }

        private bool Until(ActivityExecutionContext executionContext)
        {
            return UntilCondition != null && UntilCondition.Evaluate(this, executionContext);
        }

        private void StartNext(ActivityExecutionContext executionContext)
        {
            IList data = InitialChildData ?? new object[0];
            do
            {
                if (next >= data.Count) return;
                Activity child = Activities[0].Clone();
                child.Parent = this;
                running.Add(child);
                ReplicatorChildEventArgs args = new ReplicatorChildEventArgs(data[next++], child);
                if (ChildInitialized != null) ChildInitialized(this, args);
                executionContext.ExecuteActivity(child, c => ChildClosed(executionContext, args));
            }
            while (ExecutionType == ExecutionType.Parallel);
        }

        private void ChildClosed(ActivityExecutionContext executionContext, ReplicatorChildEventArgs args)
        {
            running.Remove(args.Activity);
            if (ChildCompleted != null) ChildCompleted(this, args);
            if (ExecutionStatus != ActivityExecutionStatus.Executing) return;
            if (Until(executionContext))
            {
                Cancel(executionContext);
            }
            else if (ExecutionType == ExecutionType.Sequence)
            {
                StartNext(executionContext);
            }
            // Closes as soon as no child is running, even when UntilCondition is set and still
            // false; the real replicator then stays open, waiting for the condition to hold or for
            // more child data.
            if (running.Count == 0) executionContext.CloseActivity();
        }
    }
}

namespace System.Workflow.Activities.Rules
{
    using System.Linq;
    using System.Reflection;
    using System.Workflow.ComponentModel;
    using System.Xml.Linq;

    /// <summary>
    /// Evaluates the named condition of the root workflow's rules resource ("FullTypeName.rules",
    /// the workflow rules XML format) against the root workflow.
    /// </summary>
    public class RuleConditionReference : ActivityCondition
    {
        public string ConditionName { get; set; }

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            Activity root = activity;
            while (root.Parent != null) root = root.Parent;
            Type type = root.GetType();
            XDocument rules;
            using (var stream = type.Assembly.GetManifestResourceStream(type.FullName + ".rules"))
                rules = XDocument.Load(stream);
            XElement condition = rules.Descendants().First(e => e.Name.LocalName == "RuleExpressionCondition" && (string)e.Attribute("Name") == ConditionName);
            XElement expression = condition.Elements().First(e => e.Name.LocalName == "RuleExpressionCondition.Expression");
            return (bool)Eval(expression.Elements().Single(), root);
        }

        private static XElement Child(XElement e, string property)
        {
            return e.Elements().First(c => c.Name.LocalName == e.Name.LocalName + "." + property).Elements().Single();
        }

        /// <summary>
        /// Understands only this-references and parameterless instance method calls, and throws
        /// NotSupportedException for anything else; the real rule engine also evaluates field and
        /// property references, operators, literals and calls with arguments.
        /// </summary>
        private static object Eval(XElement e, object self)
        {
            switch (e.Name.LocalName)
            {
                case "CodeThisReferenceExpression":
                    return self;
                case "CodeMethodInvokeExpression":
                    XElement method = Child(e, "Method");
                    object target = Eval(Child(method, "TargetObject"), self);
                    MethodInfo m = target.GetType().GetMethod((string)method.Attribute("MethodName"), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                    return m.Invoke(target, null);
                default:
                    throw new NotSupportedException("Rule expression " + e.Name.LocalName);
            }
        }
    }
}
