/*
 * Counts down on CountLabel from StartCount to 1, one number every TimeBetweenCount seconds. It
 * then swaps this dialog for GameHud and runs the Action passed to OnShow, if there is one.
 */
using VelvaLia;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class ResumeCountdownDialog : UIDialogBase
    {
        [SerializeField] private Text CountLabel = null;

        [SerializeField] private int StartCount = 3;

        [SerializeField] private float TimeBetweenCount = 0.7f;

        public override void OnShow(object parameter)
        {
            base.OnShow(parameter);

            StartCoroutine(AnimateCount(parameter as Action));
        }

        private IEnumerator AnimateCount(Action onCompleteAction)
        {
            int i = StartCount;

            while (i > 0)
            {
                CountLabel.text = i.ToString();

                // Waits in real time, so the countdown still advances while Time.timeScale is 0.
                yield return new WaitForSecondsRealtime(TimeBetweenCount);

                i--;
            }

            // Swap dialog
            UIManager.singleton.SwapDialogs("GameHud", "ResumeCountdownDialog", null);

            if (onCompleteAction != null)
            {
                onCompleteAction();
            }
        }
    }
}
