/*
 * Appends play-log lines built from a text prefab. Each new line is moved to sibling index 0, so
 * the newest entry appears first.
 */
using UnityEngine;
using TMPro;

namespace Turnbased.UI
{
    public class PlayLogger : MonoBehaviour
    {
        [SerializeField] private GameObject textPrefab;
        [SerializeField] private GameObject contentHolder;

        public void Add(string message)
        {
            GameObject line = Instantiate(textPrefab, contentHolder.transform, false);
            line.GetComponentInChildren<TextMeshProUGUI>().text = message;
            line.transform.SetSiblingIndex(0);
        }
    }
}
