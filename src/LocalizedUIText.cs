/*
 * Keeps a UI Text translated and in the current font, working like the TextMesh version without
 * touching any renderer material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DefenseMap
{
[DisallowMultipleComponent]
public class LocalizedUIText : MonoBehaviour
{
    Text target;
    string source, rendered;
    int appliedVersion = -1;

    void Awake()
    {
        target = GetComponent<Text>();
        source = target ? target.text : "";
    }

    void LateUpdate()
    {
        if (!target) return;
        if (target.text != rendered) source = target.text; // 다른 스크립트 갱신 포착
        if (appliedVersion == Localization.Version && target.text == rendered) return;
        rendered = Localization.Translate(source);
        target.text = rendered;
        target.font = Localization.CurrentFont;
        // Storing the version lets later frames skip work until the text or the version changes.
        appliedVersion = Localization.Version;
    }
}
}
