/*
 * Holds a named queue of IEditorAction items together with a processing callback, a processing
 * mode, time-slice settings and completion callbacks. AddEditorAction appends actions to the queue
 * and refuses any action already queued.
 */
using System;
using System.Collections.Generic;

namespace PRIBEVAN
{
    public class BatchedEditorAction
    {
        public enum ProcessingType
        {
            LoadingBar,
            Timesliced
        }

        public  ProcessingType Type { get; private set; }

        public  string         BatchName         { get; private set; }
        private Action<IEditorAction, List<IEditorAction>>     _processor;
        
        private List<IEditorAction> _processingTasks;

        private const int ShowLoadingBarWhenNumOfActions = 1;
        
        private int _timeSliceMSIntervals;
        
        private float _realTimeSliceMSIntervals;

        // waiting until new time slice
        private float _framesUntilNextLoad;

        public Action<PathUtil> OnComplete;
        public Action           OnCompleteAll;

        public BatchedEditorAction( string batchName, Action<IEditorAction, List<IEditorAction>> processor, ProcessingType type = ProcessingType.LoadingBar, int timeSliceIntervals = 15 )
        {
            _processingTasks = new List<IEditorAction>();
            
            Type       = type;
            BatchName  = batchName;
            _processor = processor;
            
            _timeSliceMSIntervals = timeSliceIntervals;
            
            // Any interval of 1 or less, including zero and negative values, falls back to 15.
            if (timeSliceIntervals <= 1) {
                _timeSliceMSIntervals = 15;
            }
            
            // Scales the interval by 0.1, so the default of 15 becomes 1.5f.
            _realTimeSliceMSIntervals = _timeSliceMSIntervals * 0.1f;
        }

        public void AddEditorAction( IEditorAction action )
        {
            // Contains uses the action's Equals, so the same instance queued twice is kept once
            // and logged with its ID.
            if (!_processingTasks.Contains( action )) {
                _processingTasks.Add( action );
            }
            else {
                Log.Error("Utils", "Tried to queue editor action on main thread but that action is already queued: " + action.ID);
            }
        }
    }
}
