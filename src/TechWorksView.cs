using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.General
{
    /// <summary>
    /// Maintenance and wrong-time dialog: a message and a countdown of the time left.
    /// </summary>
    public class TechWorksView : MonoBehaviour
    {
        public Text messageText;
        public Text timerText;

        public void SetData(string message, TimeSpan leftTime)
        {
            messageText.text = message;
            StopAllCoroutines();
            StartCoroutine(Countdown(DateTime.Now + leftTime));
        }

        public void TurnOffTimer(bool off)
        {
            timerText.gameObject.SetActive(!off);
            if (off)
            {
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// Shows the time left once a second and stops at zero.
        /// </summary>
        private IEnumerator Countdown(DateTime endTime)
        {
            while (true)
            {
                TimeSpan left = endTime - DateTime.Now;
                if (left.TotalSeconds <= 0)
                {
                    timerText.text = Utils.TimeToStringClamp(TimeSpan.Zero);
                    yield break;
                }
                timerText.text = Utils.TimeToStringClamp(left);
                yield return new WaitForSeconds(1);
            }
        }
    }
}
