/*
 * Runs a loading sequence on a singleton coroutine host and reports its progress. Callers start a
 * sequence with a task list and an optional view, then add tasks or complete them by name. Adding
 * a task starts the Run coroutine if it is not already running. Run opens the view and polls the
 * sequence every 0.1 seconds until progress reaches 1. It then closes the view and clears the
 * running flag. Progress shown to the view never goes down, and a long load is logged but not
 * cancelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN
{
	public class LoadingService : Service<LoadingService>
	{
		private IloadingView _view;
		private LoadingSequence _loadingSequence;

		private float _timer;
		/// <summary>
		/// Seconds of accumulated frame time after which a timeout error is logged; loading itself
		/// keeps going.
		/// </summary>
		public const float TimeoutLimit = 10f;

		/// <summary>
		/// Highest progress reported so far in the current sequence; ResetValues sets it back to 0.
		/// </summary>
		private float _currentPercentage;

		protected override void OnAwake()
		{
			base.OnAwake();
		}

		#region Public

		/// <summary>
		/// Returns false if a sequence is already active. Otherwise the tasks are added one at a
		/// time, and the first one added starts Run.
		/// </summary>
		public static bool Start(IEnumerable<LoadTask> tasks, IloadingView view)
		{
			I._view = view;
			return I.StartNewSequence(tasks);
		}

		public static void Complete(string name)
		{
			I.CompleteTask(name);
		}

		/// <summary>
		/// Forwards straight to the current sequence, so a sequence must already exist through
		/// Start.
		/// </summary>
		public static void Add(LoadTask task)
		{
			I.AddTask(task);
		}

		public static void Add(string name, int size)
		{
			I.AddTask(name, size);
		}

		#endregion

		#region Run

		public bool IsRunning { get; private set; }

		/// <summary>
		/// IsRunning is set before the first yield, so AddTask calls made while the view is
		/// beginning do not start a second Run.
		/// </summary>
		private IEnumerator Run()
		{
			IsRunning = true;

			// Start loading view

			if(_view != null)
			{
				yield return StartCoroutine(_view.Begin());
			}

			// Start the loading sequence

			OnBeginLoad();
			// The loop ends once RunLoadingSequence sets the sequence to null.
			while(HasSequence)
			{
				yield return StartCoroutine(RunLoadingSequence());
			}

			// Complete loading

			if(_view != null)
			{
				yield return StartCoroutine(_view.Finish());
			}

			// Reset load info

			OnFinishLoad();
			IsRunning = false;
		}

		#endregion

		#region Loading Sequence

		private bool StartNewSequence()
		{
			if(_loadingSequence != null)
			{
				Log.Error("Loading", "Loading sequence has already started");
				return false;
			}

			_loadingSequence = new LoadingSequence();
			return true;
		}

		private bool StartNewSequence(IEnumerable<LoadTask> tasks)
		{
			if(!StartNewSequence())
			{
				return false;
			}

			foreach(var task in tasks)
			{
				AddTask(task);
			}
			return true;
		}

		private void AddTask(LoadTask task)
		{
			_loadingSequence.AddTask(task);
			RunIfInactive();
		}

		private void AddTask(string name, int size)
		{
			_loadingSequence.AddTask(name, size);
			RunIfInactive();
		}

		private void CompleteTask(string name)
		{
			_loadingSequence.CompleteTask(name);
		}

		/// <summary>
		/// Reset all values back to defaults
		/// </summary>
		private void ResetValues()
		{
			_currentPercentage = 0;
			_timer = 0;
		}

		/// <summary>
		/// Adds one frame's delta on each loop pass and returns false once the total reaches
		/// TimeoutLimit. The timer is not reset, so later passes keep returning false; ErrorOnce
		/// keeps the log to one entry.
		/// </summary>
		private bool IncrementTimer()
		{
			_timer += Time.deltaTime;
			return _timer < TimeoutLimit;
		}

		private IEnumerator RunLoadingSequence()
		{
			// Reset variables for new sequence

			ResetValues();

			// Update while the sequence is active

			while(HasSequence)
			{
				// Ensure process is not taking too long

				if (IncrementTimer() == false)
				{
					Log.ErrorOnce("Loading", "LoadingTime", "Loading Timeout - this is taking a very long time, remaining tasks are: " + string.Join("\n", _loadingSequence.GetRemainingTasks()));
				}

				// Get current loading percentage / completion

				float currentProgress = GetProgress();

				// Update progress

				if (_view != null)
				{
					_view.Progress(currentProgress);
				}

				OnUpdate(currentProgress);

				// End here

				yield return new WaitForSeconds(0.1f);

				// Complete early if loading is finished

				if(Mathf.Approximately(currentProgress, 1))
				{
					Log.ErrorIf("Loading", _loadingSequence.IsLoading, "Loading is completing, yet it had remaining tasks\n: " + string.Join("\n", _loadingSequence.GetRemainingTasks()));
					break;
				}
			}

			// Reset for next time

			ResetValues();
			// Clearing the sequence ends Run's loop and lets StartNewSequence accept a new
			// sequence.
			_loadingSequence = null;
		}

		#endregion

		#region Progress

		public bool HasLoadingView
		{
			get { return _view != null; }
		}

		public bool HasSequence
		{
			get { return _loadingSequence != null; }
		}

		/// <summary>
		/// Keeps the largest value seen, so readings of 0.4, 0.3 and 0.6 report 0.4, 0.4 and 0.6.
		/// </summary>
		private float GetProgress()
		{
			var progress = _loadingSequence.GetRemainingPercentage();
			if(progress > _currentPercentage)
			{
				_currentPercentage = progress;
			}
			return _currentPercentage;
		}


		#endregion

		#region Internal

		private void OnBeginLoad()
		{
		}

		private void OnUpdate(float progress)
		{
		}

		private void OnFinishLoad()
		{
		}

		private void RunIfInactive()
		{
			if(IsRunning == false)
			{
				StartCoroutine(Run());
			}
		}

		#endregion
	}
}
