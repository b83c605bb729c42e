using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// <para>
    /// Constructed by the <see cref="Game"/> object, and populated
    /// with <see cref="LoadTask"/> entries that are monitored by the <see cref="LoadingSequenceObserver"/>
    /// </para>
    ///
    /// <para>
    /// Task names can be completed in a different order to which they are created, but will be completed
    /// in the order they are updated within the instance.
    /// </para>
    ///
    /// Fed back to <see cref="Game"/> object to <see cref="MonoBehaviour.OnGameLoaded"/> method.
    /// Can be accessed from any other monobehaviour referenced via <see cref="Game"/> object.
    /// The only thing that we want to avoid is adding entries to the collection
    /// </summary>
    internal class LoadingSequence
    {
        /// <summary>
        /// A task sits in exactly one list; CompleteTask moves it from _tasks to _completedTasks.
        /// </summary>
        private List<LoadTask> _tasks;
        private List<LoadTask> _completedTasks;
        
        /// <summary>
        /// Is the loading sequence still waiting for tasks to complete?
        /// </summary>
        public bool IsLoading => _tasks.Count != 0;
        
        public int RemainingTasks => _tasks.Count;

        internal LoadingSequence()
        {
            _tasks = new List<LoadTask>();
            _completedTasks = new List<LoadTask>();
        }

        /// <summary>
        /// Tasks keep the order of the sequence given.
        /// </summary>
        public LoadingSequence(IEnumerable<LoadTask> tasks) : this()
        {
            foreach ( var task in tasks )
            {
                AddTask( task );
            }
        }

        /// <summary>
        /// Duplicate names are not checked here.
        /// </summary>
        public void AddTask(LoadTask task )
        {
            _tasks.Add( task );
        }

        public void AddTask(string name, int size)
        {
            AddTask(new LoadTask(name, size));
        }
        
        /// <summary>
        /// For the loading sequence observer to read progress
        /// </summary>
        public string[] GetRemainingTasks() => NamedUtils.GetNames( _tasks );

        /// <summary>
        /// Checks run in order: already completed, no pending tasks, unknown name. Each logs and
        /// returns without changing anything. Completing a name twice is reported as already
        /// completed.
        /// </summary>
        public void CompleteTask(string name)
        {
            var completed = _completedTasks.FindNamed(name);
            if (completed != null)
            {
                Log.Error("Loading", "Already completed task: " + name);
                return;
            }
            
            if (_tasks.IsNullOrEmpty())
            {
                Log.Error("Loading", "There are no tasks to complete. Received task: " + name);
                return;
            }
            
            var task = _tasks.FindNamed(name);
            if (task == null)
            {
                Log.Error("Loading", "No task exists with the name: " +
                           name + "'! Remaining tasks are\n:" + String.Join( "\n", GetRemainingTasks() ) );
                return;
            }
            
            _tasks.Remove( task );
            _completedTasks.Add(task);
        }
        
        /// <summary>
        /// The current current task name
        /// </summary>
        public string GetCurrentTaskName()
        {
            // The current task is the earliest-added one still pending, since completion removes
            // tasks from anywhere in the list.
            if (_tasks.IsNullOrEmpty())
                return string.Empty;
        
            return _tasks[0].Name;
        }
        
        public int GetCurrentTaskSize()
        {
            if (_tasks.IsNullOrEmpty())
                return 0;
        
            return _tasks[0].Size;
        }

        /// <summary>
        /// Calculates how much x0 -> x1 remains e.g.
        /// 0.8 = 80% complete, 20% pending.
        ///
        /// If things are complete we'll end up 1.0 because we'll specifically be testing for null
        ///
        /// </summary>
        /// <returns>The result is non-linear</returns>
        public float GetRemainingPercentage()
        {
            // edge case handling.. basically at the tail end of the loading sequence our progress should read 1.0
            float completed = LoadTask.GetTotalSize(_completedTasks);
            float remaining = LoadTask.GetTotalSize(_tasks);
            if ( remaining == 0f )
                return 1f;
            
            float total = completed + remaining;
            return completed / total;
        }
    }
}
