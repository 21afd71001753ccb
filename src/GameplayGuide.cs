/*
 * A paged help panel for difficulty 1, built entirely in code the first time Begin succeeds and
 * anchored to the bottom-right corner. Begin creates the panel with a heading, a body and three
 * buttons, plus a small launcher box that reopens the panel after it is collapsed. ShowPage fills
 * the text from the parallel Titles and Bodies arrays. LateUpdate re-checks visibility every
 * frame: the panel shows when expanded and the launcher when collapsed, and both hide while the
 * game has not started, the HUD blocks overlays or the hero is respawning. The first entry into a
 * training room moves the guide from page 0 to page 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DefenseMap
{
    public class GameplayGuide : MonoBehaviour
    {
        /// <summary>
        /// Titles and Bodies must keep the same length and order, because ShowPage indexes both
        /// with the same page.
        /// </summary>
        public static readonly string[] Titles = {
            "先去练功房提升实力",
            "购买装备，强化战力",
            "学习技能与技能点",
            "及时返回，守住基地",
            "挑战龙副本，进阶装备",
            "获得转生之书，再次成长",
            "荣誉兑换与天赋搭配",
            "击败最终首领，获得永久成长"
        };
        public static readonly string[] Bodies = {
            "先从基地下方的初级练功房开始。\nWASD移动，走近传送门自动进入。\n击杀练功怪获得经验和金币；按H返回基地。\n注意：练功时波次倒计时仍在继续！",
            "按 B 打开商店，游戏会暂停。先购买新手武器、防具，再用金币强化装备。强化上限为 +10，达到 +10 后可进阶；金币不足时先继续练功或清理波次怪。",
            "点击下方技能图标消耗技能点学习，按 1～4 释放技能，鼠标指定位置或方向。每升 20 级获得 1 个技能点。第 4 技能最低 50 级，每 50 级可升级一次；第 3 技能最多 1 级。",
            "随时关注顶部的下一波倒计时、剩余怪物和基地血条。敌人来袭时按 H 回基地防守，普通攻击会自动锁敌。基地每秒恢复 1% 生命，也可在商店升级基地；升级带来的成长仅限本局。",
            "实力足够后挑战火龙、水龙副本，分别获得火龙心、水龙心。新手装备 +10 用火龙心进阶下级；下级装备 +10 用水龙心进阶中级。进阶还需要金币，中级装备可以附魔。",
            "挑战木龙获得转生之书。达到 100 级后按 R 转生，回到 1 级并重置技能与等级成长，本局每次转生让升级成长提升 30%。转生不会增加存档中的永久成长。",
            "每击杀一只怪物获得 1 点荣誉，可在 B 商店兑换荣誉技能或龙心。荣誉技能只能选一个。按 V 查看天赋树，按住 C 查看完整角色属性；根据职业搭配攻击、生存与异常状态天赋。",
            "清完第 10 波后，最终首领深渊领主出现，击败它即可通关。通关永久增加升级成长，并奖励天赋点：N1 +50、N2 +100、N3 +200。奖励自动保存在本地，下次开局仍然生效。"
        };
        /// <summary>
        /// These stay null until Begin builds the UI, which is why ShowPage and RefreshVisibility
        /// check them.
        /// </summary>
        private GameObject panel, launcher;
        private Text heading, body, nextLabel;
        private Button previous;
        private bool started, collapsed;
        /// <summary>
        /// This flag makes the automatic advance on entering a training room happen at most once.
        /// </summary>
        private bool trainingAcknowledged;
        private int page;
        public int CurrentPage { get { return page; } }
        public bool Collapsed { get { return collapsed; } }

        public void Begin()
        {
            // The method returns early without setting started when there is no bootstrap or the
            // difficulty is not 1, so a later call can still build the guide.
            if (started || !GameBootstrap.Instance || GameBootstrap.Instance.Difficulty != 1) return;
            started = true;
            panel = Box("Gameplay Guide", new Vector2(510f,340f));
            heading = TextLabel("Guide Heading", panel.transform, new Vector2(0f,137f), new Vector2(470f,40f), 20);
            heading.fontStyle = FontStyle.Bold; heading.color = new Color(1f,.84f,.42f);
            body = TextLabel("Guide Body", panel.transform, new Vector2(0f,16f), new Vector2(462f,192f), 20);
            body.alignment = TextAnchor.UpperLeft; body.lineSpacing = 1.14f;
            previous = ActionButton("Guide Previous","上一步",panel.transform,new Vector2(-165f,-132f),new Vector2(130f,42f),() => ShowPage(page-1));
            // On the last page this button collapses the guide instead of advancing.
            Button next = ActionButton("Guide Next","下一步",panel.transform,new Vector2(0f,-132f),new Vector2(130f,42f),() => { if (page == Titles.Length-1) SetCollapsed(true); else ShowPage(page+1); });
            // This finds the label that ActionButton created as a child, so ShowPage can switch
            // its text on the last page.
            nextLabel = next.GetComponentInChildren<Text>();
            ActionButton("Guide Collapse","收起",panel.transform,new Vector2(165f,-132f),new Vector2(130f,42f),() => SetCollapsed(true));
            launcher = Box("Guide Launcher", new Vector2(185f,44f));
            // Turning off the box's own raycast target means only the button inside it catches
            // clicks.
            launcher.GetComponent<Image>().raycastTarget = false;
            ActionButton("Guide Reopen", "玩法指引", launcher.transform, Vector2.zero, new Vector2(179f,38f), () => SetCollapsed(false));
            // Filling page 0 before applying visibility ensures the panel never appears with empty
            // text.
            ShowPage(0); SetCollapsed(false);
        }
        public void ShowPage(int value)
        {
            // Clamping keeps out-of-range requests on the first or last page. The page is stored
            // even before the UI exists and is applied once Begin runs.
            page = Mathf.Clamp(value,0,Titles.Length-1);
            if (!heading) return;
            // The heading is prefixed with a counter such as "3 / 8" followed by a full-width
            // space.
            heading.text = (page+1) + " / " + Titles.Length + "　" + Titles[page];
            body.text = Bodies[page];
            previous.interactable = page > 0;
            nextLabel.text = page == Titles.Length-1 ? "完成" : "下一步";
        }
        public void SetCollapsed(bool value) { collapsed = value; RefreshVisibility(); }
        private void LateUpdate()
        {
            if (!started) return;
            GameBootstrap game = GameBootstrap.Instance;
            // Only rooms 0–4 count as training rooms. The jump to page 1 happens only if the
            // player is still on page 0, but the flag is set either way.
            if (!trainingAcknowledged && game && game.CurrentRoom >= 0 && game.CurrentRoom < 5) { trainingAcknowledged = true; if (page == 0) ShowPage(1); }
            RefreshVisibility();
        }
        public void RefreshVisibility()
        {
            // Visibility requires the guide to be built, the game started, no blocking HUD
            // overlay, a hero present and no respawn countdown.
            GameBootstrap game = GameBootstrap.Instance; bool visible = started && game && game.Started && !game.Hud.GameplayOverlayBlocked && game.Hero && game.Hero.RespawnRemaining <= 0f;
            if (panel) panel.SetActive(visible && !collapsed);
            if (launcher) launcher.SetActive(visible && collapsed);
        }
        private GameObject Box(string name, Vector2 size)
        {
            // Layer 5 is Unity's built-in UI layer. The box is parented to this component's own
            // transform.
            GameObject obj = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Outline)) { layer = 5 }; obj.transform.SetParent(transform,false);
            // The panel and launcher share the same bottom-right anchor and offset, so they
            // overlap; RefreshVisibility never shows both at once.
            RectTransform r = (RectTransform)obj.transform; r.anchorMin = r.anchorMax = new Vector2(1f,0f); r.pivot = new Vector2(1f,0f); r.anchoredPosition = new Vector2(-20f,170f); r.sizeDelta = size;
            obj.GetComponent<Image>().color = new Color(.025f,.05f,.045f,.96f); Outline o = obj.GetComponent<Outline>(); o.effectColor = new Color(.72f,.58f,.30f); o.effectDistance = new Vector2(2f,-2f);
            return obj;
        }
        private Text TextLabel(string name, Transform parent, Vector2 position, Vector2 size, int fontSize)
        {
            GameObject obj = new GameObject(name, typeof(RectTransform), typeof(Text), typeof(LocalizedUIText)) { layer = 5 }; obj.transform.SetParent(parent,false);
            // Long text wraps horizontally and is cut off vertically rather than overflowing the
            // box.
            RectTransform r = (RectTransform)obj.transform; r.anchoredPosition = position; r.sizeDelta = size; Text text = obj.GetComponent<Text>(); text.font = Localization.CurrentFont; text.fontSize = fontSize; text.color = new Color(.91f,.94f,.89f); text.alignment = TextAnchor.MiddleCenter; text.horizontalOverflow = HorizontalWrapMode.Wrap; text.verticalOverflow = VerticalWrapMode.Truncate; text.raycastTarget = false; return text;
        }
        private Button ActionButton(string name, string title, Transform parent, Vector2 position, Vector2 size, UnityEngine.Events.UnityAction action)
        {
            GameObject obj = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)); obj.layer = 5; obj.transform.SetParent(parent,false);
            RectTransform r = (RectTransform)obj.transform; r.anchoredPosition = position; r.sizeDelta = size; obj.GetComponent<Image>().color = new Color(.12f,.21f,.16f);
            // The child label is named "Text" and sized to the button so its text is centred on
            // it.
            Button button = obj.GetComponent<Button>(); button.targetGraphic = obj.GetComponent<Image>(); button.onClick.AddListener(action); TextLabel("Text",obj.transform,Vector2.zero,size,20).text = title; return button;
        }
    }
}
