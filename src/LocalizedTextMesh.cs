/*
 * Keeps a TextMesh showing the translation of whatever text other code last assigned. It
 * translates again when that text changes or Localization.Version moves, then applies the current
 * font and the font's material.
 */
using UnityEngine;

namespace DefenseMap
{
[DisallowMultipleComponent]
public class LocalizedTextMesh : MonoBehaviour
{
    TextMesh target;
    string source, rendered;
    int appliedVersion = -1;

    void Awake()
    {
        target = GetComponent<TextMesh>();
        source = target ? target.text : "";
    }

    void LateUpdate()
    {
        if (!target) return;
        // Text that differs from our last output was written elsewhere, so it becomes the new
        // untranslated source.
        if (target.text != rendered) source = target.text;
        if (appliedVersion == Localization.Version && target.text == rendered) return;
        rendered = Localization.Translate(source);
        target.text = rendered;
        target.font = Localization.CurrentFont;
        var mr = GetComponent<MeshRenderer>();
        if (mr) mr.sharedMaterial = target.font.material;
        appliedVersion = Localization.Version;
    }
}
}
