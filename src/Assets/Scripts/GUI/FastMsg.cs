/*
 * Wraps a TextMeshPro label assigned in the Inspector, letting callers set its text or reach the
 * component itself.
 */
using TMPro;
using UnityEngine;

public class FastMsg : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textMsg;
    
    public void setTextMsg(string msg) {
        textMsg.text = msg;
    }

    public TextMeshProUGUI getTextObj()
    {
        return textMsg;
    }
}
