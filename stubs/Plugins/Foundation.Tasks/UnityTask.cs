// Stand-in for the Foundation.Tasks library: runs work on a worker task and logs its exception.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Foundation.Tasks
{
    public class UnityTask
    {
        readonly Task task;

        UnityTask(Task task)
        {
            this.task = task;
        }

        public bool IsCompleted { get { return task.IsCompleted; } }

        public static UnityTask Run(Action action)
        {
            return new UnityTask(Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }));
        }
    }
}
