// Stand-in for the workflow engine's runtime (System.Workflow.Runtime): starts an instance and
// delivers queued items to the activities that wait on them, one work item at a time.
namespace System.Workflow.Runtime
{
    using System.Collections.Generic;
    using System.Workflow.ComponentModel;

    public class CorrelationToken
    {
        public string Name { get; set; }
        public string OwnerActivityName { get; set; }
    }

    public class QueueEventArgs : EventArgs
    {
        public QueueEventArgs(IComparable queueName)
        {
            QueueName = queueName;
        }

        public IComparable QueueName { get; private set; }
    }

    public class WorkflowQueue
    {
        private readonly Queue<object> items = new Queue<object>();
        private readonly List<IActivityEventListener<QueueEventArgs>> listeners = new List<IActivityEventListener<QueueEventArgs>>();

        public IComparable QueueName { get; internal set; }

        public object Dequeue()
        {
            return items.Dequeue();
        }

        public void RegisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener)
        {
            listeners.Add(eventListener);
        }

        internal void Enqueue(object item, WorkflowInstance instance)
        {
            items.Enqueue(item);
            foreach (var listener in listeners.ToArray())
                listener.OnEvent(new ActivityExecutionContext((Activity)listener, instance), new QueueEventArgs(QueueName));
        }
    }

    public class WorkflowQueuingService
    {
        private readonly Dictionary<IComparable, WorkflowQueue> queues = new Dictionary<IComparable, WorkflowQueue>();

        public WorkflowQueue CreateWorkflowQueue(IComparable queueName, bool transactional)
        {
            // Replaces any queue of the same name, whereas the real service throws.
            return queues[queueName] = new WorkflowQueue { QueueName = queueName };
        }

        public WorkflowQueue GetWorkflowQueue(IComparable queueName)
        {
            return queues[queueName];
        }

        public bool Exists(IComparable queueName)
        {
            return queues.ContainsKey(queueName);
        }

        public void DeleteWorkflowQueue(IComparable queueName)
        {
            queues.Remove(queueName);
        }
    }

    public class WorkflowCompletedEventArgs : EventArgs
    {
    }

    public class WorkflowRuntime
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;

        /// <summary>A service is found by its own type and by each interface it implements.</summary>
        public void AddService(object service)
        {
            // A second service of the same type replaces the first here; the real runtime throws.
            services[service.GetType()] = service;
            foreach (Type t in service.GetType().GetInterfaces()) services[t] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            return services.TryGetValue(serviceType, out service) ? service : null;
        }

        public WorkflowInstance CreateWorkflow(Type workflowType)
        {
            return new WorkflowInstance(this, (Activity)Activator.CreateInstance(workflowType));
        }

        internal void OnCompleted(WorkflowInstance instance)
        {
            if (WorkflowCompleted != null) WorkflowCompleted(this, new WorkflowCompletedEventArgs());
        }
    }

    public sealed class WorkflowInstance
    {
        private readonly WorkflowRuntime runtime;
        private readonly Activity root;
        private readonly WorkflowQueuingService queuing = new WorkflowQueuingService();
        private readonly Queue<Action> work = new Queue<Action>();
        private bool running;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity root)
        {
            this.runtime = runtime;
            this.root = root;
            InstanceId = Guid.NewGuid();
        }

        public Guid InstanceId { get; private set; }

        public void Start()
        {
            new ActivityExecutionContext(root, this).ExecuteActivity(root, a => runtime.OnCompleted(this));
        }

        /// <summary>Hands an item to the named queue; an item for a queue nobody waits on is dropped.</summary>
        public void EnqueueItem(IComparable queueName, object item, object pendingWork, object workItem)
        {
            // pendingWork and workItem are ignored here; the real instance adds them to its work
            // batch.
            Post(() => { if (queuing.Exists(queueName)) queuing.GetWorkflowQueue(queueName).Enqueue(item, this); });
        }

        internal object GetService(Type serviceType)
        {
            return serviceType == typeof(WorkflowQueuingService) ? queuing : runtime.GetService(serviceType);
        }

        /// <summary>
        /// Runs all posted work on the calling thread before returning, so Start and EnqueueItem
        /// finish the work they cause before they return; the real runtime's default scheduler runs
        /// that work on pool threads and returns at once.
        /// </summary>
        internal void Post(Action action)
        {
            work.Enqueue(action);
            if (running) return;
            running = true;
            try
            {
                while (work.Count > 0) work.Dequeue()();
            }
            finally
            {
                running = false;
                work.Clear();
            }
        }
    }
}
