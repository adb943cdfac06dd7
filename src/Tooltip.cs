using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.General
{
    /// <summary>
    /// A short info bubble at a screen position. It hides itself after showTime seconds.
    /// </summary>
    public class Tooltip : MonoBehaviour
    {
        private const string PREFAB_PATH = Constants.Paths.UI_GENERAL_PREF_PATH + "Tooltip";

        public Text text;
        public Text header;
        public Image icon;
        public float showTime = 3f;

        public static GameObject GetPrefab()
        {
            return Resources.Load(PREFAB_PATH) as GameObject;
        }

        /// <summary>
        /// A null header or icon hides that part.
        /// </summary>
        public void Show(Vector3 position, string text, string header, Sprite icon)
        {
            gameObject.SetActive(true);
            transform.position = position;

            this.text.text = text;
            this.header.gameObject.SetActive(header != null);
            this.header.text = header ?? string.Empty;
            this.icon.gameObject.SetActive(icon != null);
            this.icon.sprite = icon;

            StopAllCoroutines();
            StartCoroutine(HideLater());
        }

        private IEnumerator HideLater()
        {
            yield return new WaitForSeconds(showTime);
            gameObject.SetActive(false);
        }
    }
}
