/*
 * Forwards pointer enter and exit on a UI element to its owning HUD, which shows or hides the
 * tooltip for this index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DefenseMap
{
    public class SkillHover : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
    {
        /// <summary>
        /// Must be set before pointer events arrive, because both handlers call it without
        /// checking.
        /// </summary>
        public HUD owner;
        public int index;
        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData e) { owner.ShowTooltip(index, true); }
        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData e) { owner.ShowTooltip(index, false); }
    }
}
