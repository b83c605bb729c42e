/*
 * Shows an on-screen message for each unlocked achievement, one message at a time. The achievement
 * manager's unlock event calls DisplayAchivementInfo, which queues one coroutine per unlock. It
 * starts a coroutine only when no message is already running. Each coroutine shows its text for
 * disableTimeOnShowed seconds, then starts the next queued one or clears isShowingDisplay.
 * OnEnable subscribes and restarts any messages left in the queue, and OnDisable unsubscribes and
 * resets the flag.
 */
using _jalbeRen.TACoreUtils.Achievements;
using _jalbeRen.TACoreUtils.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace _jalbeRen.TACoreUtils.UI
{
    public class TAAchievementDisplay : MonoBehaviour
    {
        [SerializeField]
        private Canvas displayCanvas;

        [SerializeField]
        private Text displayText;

        [SerializeField]
        private float disableTimeOnShowed = 4.0f;

        /// <summary>
        /// Holds coroutines that are created but not yet started. An enumerator's body does not run
        /// until StartCoroutine, so the canvas and text change only when an entry is dequeued.
        /// </summary>
        private Queue<IEnumerator> taskList = new Queue<IEnumerator>();

        private bool isShowingDisplay = false;

        private void DisplayAchivementInfo(int achievementInfo)
        {
            IEnumerator enumerator = HideMessage(achievementInfo);
            taskList.Enqueue(enumerator);

            if(!isShowingDisplay)
            {
                isShowingDisplay = true;
                StartCoroutine(taskList.Dequeue());
            }
        }

        private IEnumerator HideMessage(int achievementInfo)
        {
            displayCanvas.enabled = true;
            // Casting to the Achievements enum makes string.Format print the member name. A value
            // that matches no member prints as its number.
            displayText.text = string.Format("Achievement ID: {0} unlocked", (Achievements.Achievements)achievementInfo);
            yield return new WaitForSeconds(disableTimeOnShowed);

            displayCanvas.enabled = false;
            displayText.text = string.Empty;

            // Starting the next message only from inside the finished coroutine keeps the messages
            // strictly one after another.
            if(taskList.Count > 0)
            {
                StartCoroutine(taskList.Dequeue());
            }
            else
            {
                isShowingDisplay = false;
            }
        }

        private void OnEnable()
        {
            PersistentSingleton<TAAchievementsManager>.Instance.onUnlockAchievement += DisplayAchivementInfo;
            displayCanvas.enabled = false;
            if(taskList.Count > 0)
            {
                isShowingDisplay = true;
                StartCoroutine(taskList.Dequeue());
            }
        }

        private void OnDisable()
        {
            PersistentSingleton<TAAchievementsManager>.Instance.onUnlockAchievement -= DisplayAchivementInfo;
            isShowingDisplay = false;
        }
    }
}
