// Stand-in for UnboundLib's MenuHandler: CreateButton puts a clickable text button into a menu list's content.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnboundLib.Utils.UI
{
    public static class MenuHandler
    {
        // The button (named by its text, with a TextMeshProUGUI child "Text") goes under the list
        // "Group/Grid/Scroll View/Viewport/Content" of parent.
        public static GameObject CreateButton(string text, GameObject parent, UnityAction onClick = null, int fontSize = 60, bool forceUpper = true, Color? color = null)
        {
            Transform content = parent.transform.Find("Group/Grid/Scroll View/Viewport/Content");
            GameObject obj = new GameObject(text);
            obj.transform.SetParent(content != null ? content : parent.transform, false);
            Button button = obj.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            GameObject label = new GameObject("Text");
            label.transform.SetParent(obj.transform, false);
            TextMeshProUGUI tmp = label.AddComponent<TextMeshProUGUI>();
            tmp.text = forceUpper ? text.ToUpper() : text;
            if (color.HasValue)
            {
                tmp.color = color.Value;
            }
            return obj;
        }
    }
}
