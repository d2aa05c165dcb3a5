/*
 * Log line text that, on each OnClickSelf, toggles between showing only condition and showing
 * condition followed by stackTrace on a new line.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LTDebugText : MonoBehaviour
{
    public Text m_Text;
    public string condition;
    public string stackTrace;

    bool isExpand = false;

    public void OnClickSelf()
    {
        isExpand = !isExpand;

        if (isExpand)
        {
            m_Text.text = condition + "\n" + stackTrace;
        }
        else
        {
            m_Text.text = condition;
        }
    }
}
