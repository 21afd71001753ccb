/*
 * Builds the game's whole screen interface from code at runtime, under this component's transform,
 * and keeps it in step with the hero, wave manager and base handed to it. Awake creates only the
 * top status frame and the settings launcher. Before a run, the language, difficulty and class
 * pickers appear one at a time as a single modal, and each passes the player's choice to a
 * callback. Bind then supplies the hero, waves and base, and the bottom command bar is built. From
 * then on, Update reads hotkeys and refreshes bars, skill slots and the held-C profile every
 * frame. The shop and talent panels are cleared and rebuilt after each purchase instead of being
 * patched, and floating combat text runs on unscaled time so it keeps moving while play is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UIImage = UnityEngine.UI.Image;

namespace DefenseMap
{
    public class HUD : MonoBehaviour
    {
        /// <summary>
        /// True while any full-screen overlay exists. Settings, the modal picker, shop, talents and
        /// the end panel count just by existing. The stats panel must also be active, because
        /// &amp;&amp; binds tighter than ||, and that panel is built once and then only hidden.
        /// Unity's bool conversion turns a destroyed or missing object into false.
        /// </summary>
        public bool GameplayOverlayBlocked => settingsOverlay
            || (bool)modal
            || (bool)shopPanel
            || (bool)talentPanel
            || (bool)endPanel
            || (bool)statsPanel && statsPanel.activeSelf;
        /// <summary>
        /// Read only by FloatRoutine, which also reloads it from Localization before use. Label
        /// takes Localization.CurrentFont directly, so changing this field does not restyle UI
        /// text.
        /// </summary>
        private Font font;
        /// <summary>
        /// Set by Bind and cleared by ShowPreGameClassChoice. While it is null, Update does nothing
        /// past the Escape and settings checks, so no refresh path reads hero stats before a run is
        /// bound.
        /// </summary>
        private HeroController hero;
        private WaveManager waves;
        private BaseController home;
        /// <summary>
        /// Labels of the top status frame. They are created once in Awake, and UpdateStatus
        /// rewrites them every frame.
        /// </summary>
        private Text status;
        private Text statusResources;
        private Text hpText;
        private Text mpText;
        private Text levelText;
        private Text respawn;
        private Text tooltip;
        private Text skillPointText;
        /// <summary>
        /// These labels live inside the talent and shop panels. They are replaced each time those
        /// panels are built, and are null-checked before use because the panels may be gone.
        /// </summary>
        private Text talentPointText;
        private Text shopCurrencyText;
        private Text experienceText;
        private Text baseHpText;
        /// <summary>
        /// Fill images of the bars made by CreateBar. SetBar shows a ratio by resizing each Simple
        /// image's width, not by using fillAmount.
        /// </summary>
        private UIImage hpFill;
        private UIImage mpFill;
        private UIImage experienceFill;
        private UIImage baseHpFill;
        /// <summary>
        /// Widgets of the hold-C profile panel. BuildStats creates them and UpdateStats rewrites
        /// them, but only on frames when C is held.
        /// </summary>
        private Text profileName;
        private Text profileIdentity;
        private Text profileState;
        private Text profileSkillPoints;
        private Text profileHpText;
        private Text profileMpText;
        private Text profileXpText;
        private Text profileGrowth;
        private Text profilePermanent;
        private Text profileRebirth;
        private UIImage profileHpFill;
        private UIImage profileMpFill;
        private UIImage profileXpFill;
        /// <summary>
        /// Per-slot widgets for the four skill buttons. Index 0 to 3 matches the hero's skill slots
        /// and hotkeys 1 to 4. BuildUnitPanel fills these arrays for the bound hero.
        /// </summary>
        private Button[] skillButtons = new Button[4];
        private Text[] skillTexts = new Text[4];
        private Image[] skillCooldownFills = new Image[4];
        private Image[] skillIcons = new Image[4];
        private Image[] skillReadyGlows = new Image[4];
        /// <summary>
        /// Cooldown seen on the previous frame, plus whether a cooldown has run since the last
        /// flash. UpdateSkills compares the two to find the single frame on which a cooldown
        /// reaches zero.
        /// </summary>
        private float[] previousSkillCooldowns = new float[4];
        private bool[] skillCooldownWasActive = new bool[4];
        /// <summary>
        /// The running ready-flash coroutine for each slot. It is kept so a new flash, or a rebuild
        /// of the command bar, can stop the old one before it animates stale images.
        /// </summary>
        private Coroutine[] skillReadyFlashRoutines = new Coroutine[4];
        private Transform settingsRoot;
        private RectTransform settingsLauncherRect;
        private GameObject settingsOverlay;
        /// <summary>
        /// One entry per language button in the settings panel. RefreshSettingsLanguages uses the
        /// same index into Localization.AvailableLanguages, so the button order and the language
        /// order must match.
        /// </summary>
        private Button[] languageSettingButtons = new Button[5];
        private Text[] languageSettingChecks = new Text[5];
        /// <summary>
        /// Time.timeScale saved when settings open and put back when they close, so closing
        /// restores whatever scale was in effect before instead of forcing 1.
        /// </summary>
        private float settingsPreviousTimeScale;
        private GameObject modal;
        private GameObject statusPanel;
        private GameObject unitPanel;
        private GameObject shopPanel;
        private GameObject talentPanel;
        private GameObject endPanel;
        private GameObject statsPanel;
        private GameObject tooltipPanel;
        private Transform talentContent;
        private Transform shopContent;
        /// <summary>
        /// Value labels of the profile stat rows, keyed by the literal row title. UpdateStats looks
        /// them up with the same literals, so a title changed in BuildStats but not in UpdateStats
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Text> profileValues = new Dictionary<string, Text>();
        private bool talentIntro;
        /// <summary>
        /// Shared palette: panelColor is the default background for Panel, gold is for headings and
        /// outer frames, and line is the thin border color used by GoldOutline, dividers and shop
        /// cards.
        /// </summary>
        private Color panelColor = new Color(0.025f, 0.07f, 0.045f, 0.95f);
        private Color gold = new Color(1, 0.82f, 0.35f);
        private Color line = new Color(0.55f, 0.46f, 0.28f);
        /// <summary>
        /// Builds only what can exist before any hero: the top status frame, hidden until Bind, and
        /// the settings launcher. Every other panel is created on demand.
        /// </summary>
        void Awake()
        {
            font = Localization.CurrentFont;

            // Panel centers its rect, so the anchors below are changed to hug the top edge.
            // Anchors at y=1 spanning x 0 to 1, a top pivot and sizeDelta x 0 give a strip as wide
            // as the screen and 80 units tall.
            statusPanel = Panel("Top Status Frame", transform, Vector2.zero, new Vector2(0, 80));
            RectTransform topFrame = (RectTransform)statusPanel.transform;
            topFrame.anchorMin = new Vector2(0, 1);
            topFrame.anchorMax = new Vector2(1, 1);
            topFrame.pivot = new Vector2(0.5f, 1);
            topFrame.anchoredPosition = Vector2.zero;
            topFrame.sizeDelta = new Vector2(0, 80);
            AddDoubleFrame(statusPanel);
            AddPanelHighlights(statusPanel);
            // Best fit lets the status line shrink from 17 down to 13 points. Overflow lets it run
            // past the label width instead of wrapping into a second line that Truncate would cut
            // off.
            status = Label("Battle Status", statusPanel.transform, new Vector2(0, 19), new Vector2(1500, 28), TextAnchor.MiddleLeft, 17);
            status.color = gold;
            status.horizontalOverflow = HorizontalWrapMode.Overflow;
            status.verticalOverflow = VerticalWrapMode.Truncate;
            status.resizeTextForBestFit = true;
            status.resizeTextMinSize = 13;
            status.resizeTextMaxSize = 17;
            // Second row of the frame, right-aligned, holding the currency counts. It shrinks from
            // 14 down to 10 points in the same way as the status line.
            statusResources = Label("Resources", statusPanel.transform, new Vector2(415, -18), new Vector2(630, 20), TextAnchor.MiddleRight, 14);
            statusResources.horizontalOverflow = HorizontalWrapMode.Overflow;
            statusResources.verticalOverflow = VerticalWrapMode.Truncate;
            statusResources.resizeTextForBestFit = true;
            statusResources.resizeTextMinSize = 10;
            statusResources.resizeTextMaxSize = 14;
            // Base health bar on the left half of the second row. UpdateStatus feeds it the base's
            // Hp and MaxHp.
            CreateBar("Base Health", statusPanel.transform, new Vector2(-340, -18), new Vector2(860, 20), new Color(0.72f, 0.12f, 0.09f), out baseHpFill, out baseHpText, 13);
            // Stays hidden until Bind has supplied the hero, waves and base that its labels read.
            statusPanel.SetActive(false);
            BuildSettingsLauncher();
        }

        /// <summary>
        /// Creates a nested canvas with override sorting at order 100, so the launcher and the
        /// settings overlay built under it draw above every other panel of this HUD. It has its own
        /// GraphicRaycaster so its buttons receive clicks. Layer 5 is Unity's built-in UI layer.
        /// </summary>
        private void BuildSettingsLauncher()
        {
            GameObject root = new GameObject("Settings UI", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            root.layer = 5;
            root.transform.SetParent(transform, false);
            settingsRoot = root.transform;
            RectTransform rect = (RectTransform)settingsRoot;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            Canvas canvas = root.GetComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 100;

            // The launcher sits in the top-right corner, 18 units in and 88 down, just below the
            // 80-unit status frame. ShowTalentTree raises it to -6, and the closing paths in this
            // class put it back at -88.
            Button launcher = Button("设置 · Esc", settingsRoot, Vector2.zero, new Vector2(148, 40), ToggleSettings, 18);
            GoldOutline(launcher.gameObject);
            RectTransform launcherRect = (RectTransform)launcher.transform;
            launcherRect.anchorMin = launcherRect.anchorMax = new Vector2(1, 1);
            launcherRect.pivot = new Vector2(1, 1);
            launcherRect.anchoredPosition = new Vector2(-18, -88);
            settingsLauncherRect = launcherRect;
        }

        /// <summary>
        /// Closes the overlay if it is open. Otherwise it saves and zeroes Time.timeScale, hides
        /// the skill tooltip and builds a dimmed full-screen overlay with the language grid. The
        /// overlay is rebuilt each time it opens, so RefreshSettingsLanguages runs at the end to
        /// mark the current language.
        /// </summary>
        private void ToggleSettings()
        {
            if (settingsOverlay)
            {
                CloseSettings();
                return;
            }

            settingsPreviousTimeScale = Time.timeScale;
            Time.timeScale = 0;
            // Passing false only hides the tooltip, so the index is not used.
            ShowTooltip(0, false);
            // Created with zero size and then stretched with anchors 0 to 1 and zero offsets, so
            // it covers the whole settings canvas. Its raycast-target image swallows clicks meant
            // for anything underneath.
            settingsOverlay = Panel("Settings Overlay", settingsRoot, Vector2.zero, Vector2.zero);
            RectTransform overlayRect = (RectTransform)settingsOverlay.transform;
            overlayRect.anchorMin = Vector2.zero;
            overlayRect.anchorMax = Vector2.one;
            overlayRect.offsetMin = overlayRect.offsetMax = Vector2.zero;
            settingsOverlay.GetComponent<Image>().color = new Color(0, 0, 0, 0.78f);

            GameObject panel = Panel("Settings Panel", settingsOverlay.transform, Vector2.zero, new Vector2(800, 620));
            AddDoubleFrame(panel);
            AddPanelHighlights(panel);
            Text title = Label("Settings Title", panel.transform, new Vector2(0, 250), new Vector2(720, 58), TextAnchor.MiddleCenter, 32);
            title.text = "游戏设置";
            title.color = gold;
            title.fontStyle = FontStyle.Bold;
            Label("Language Heading", panel.transform, new Vector2(0, 192), new Vector2(720, 38), TextAnchor.MiddleCenter, 22).text = "界面语言";
            Divider(panel.transform, 159, 700, line);

            GameLanguage[] languages = Localization.AvailableLanguages;
            string[] languageLabels = { "简体中文", "繁體中文", "日本語", "한국어", "English" };
            // Two-column grid: even indices at x=-176, odd at +176, rows 90 apart starting at
            // y=100, and index 4 centered. For example, index 3 lands at (176, 100-1*90=10) and
            // index 4 at (0, 100-2*90=-80).
            for (int index = 0; index < languages.Length; index++)
            {
                GameLanguage language = languages[index];
                float x = index == 4 ? 0 : index % 2 == 0 ? -176 : 176;
                float y = 100 - index / 2 * 90;
                // The lambda captures the per-iteration local language, not the loop index, so
                // each button applies its own language.
                Button option = Button(languageLabels[index], panel.transform, new Vector2(x, y), new Vector2(328, 70), () => ApplySettingsLanguage(language), 25);
                languageSettingButtons[index] = option;
                GoldOutline(option.gameObject);
                Text optionText = option.GetComponentInChildren<Text>();
                optionText.rectTransform.sizeDelta = new Vector2(270, 64);
                optionText.rectTransform.anchoredPosition = new Vector2(-10, 0);
                // Each option renders in its own language's font. Its LocalizedUIText is disabled
                // so that component leaves the fixed native name alone.
                optionText.font = Localization.FontFor(language);
                optionText.fontStyle = FontStyle.Bold;
                optionText.GetComponent<LocalizedUIText>().enabled = false;

                // A dot inside the button's right end. RefreshSettingsLanguages shows it only on
                // the current language's button.
                Text check = Label("Selected Language", option.transform, new Vector2(136, 0), new Vector2(34, 44), TextAnchor.MiddleCenter, 25);
                check.text = "●";
                check.color = gold;
                check.font = Localization.FontFor(language);
                check.GetComponent<LocalizedUIText>().enabled = false;
                languageSettingChecks[index] = check;
            }

            Label("Language Save Hint", panel.transform, new Vector2(0, -167), new Vector2(720, 60), TextAnchor.MiddleCenter, 17).text = "切换立即生效，并自动保存语言选择";
            Button close = Button("关闭 · Esc", panel.transform, new Vector2(0, -250), new Vector2(268, 52), CloseSettings, 20);
            GoldOutline(close.gameObject);
            RefreshSettingsLanguages();
        }

        /// <summary>
        /// Switches the language, reloads the cached font and re-marks the buttons. An open talent
        /// tree is rebuilt because its card heights are measured from translated descriptions.
        /// </summary>
        private void ApplySettingsLanguage(GameLanguage language)
        {
            Localization.SetLanguage(language);
            font = Localization.CurrentFont;
            RefreshSettingsLanguages();
            if (talentPanel) RebuildTalents();
        }

        private void RefreshSettingsLanguages()
        {
            // Skips missing or destroyed buttons. The array keeps its references after the overlay
            // is destroyed, so between openings every entry fails Unity's null check.
            for (int index = 0; index < languageSettingButtons.Length; index++)
            {
                if (!languageSettingButtons[index])
                    continue;
                bool selected = Localization.AvailableLanguages[index] == Localization.Current;
                Color active = new Color(0.23f, 0.36f, 0.17f, 1f);
                Color inactive = new Color(0.07f, 0.14f, 0.09f, 1f);
                languageSettingButtons[index].GetComponent<Image>().color = selected ? active : inactive;
                languageSettingChecks[index].gameObject.SetActive(selected);
            }
        }

        /// <summary>
        /// Does nothing when no overlay is open. Destroy is deferred to the end of the frame, so
        /// SetActive(false) hides the overlay and stops it taking clicks immediately. Nulling the
        /// field lets GameplayOverlayBlocked and Update see settings as closed on the same frame.
        /// </summary>
        private void CloseSettings()
        {
            if (!settingsOverlay)
                return;
            settingsOverlay.SetActive(false);
            Destroy(settingsOverlay);
            settingsOverlay = null;
            // Restores the scale saved when settings opened.
            Time.timeScale = settingsPreviousTimeScale;
        }

        /// <summary>
        /// Full-screen language picker shown as the current modal. The title, subtitle, footer and
        /// option texts are fixed, so their LocalizedUIText components are disabled. Choosing a
        /// language destroys this modal before calling selected, so the callback can open the next
        /// modal without it being torn down.
        /// </summary>
        public void ShowLanguageChoice(Action<GameLanguage> selected)
        {
            DestroyModal();
            modal = Panel("Language Selection", transform, Vector2.zero, new Vector2(1600, 900));
            modal.GetComponent<Image>().color = new Color(0.008f, 0.025f, 0.016f, 1f);
            AddDoubleFrame(modal);
            AddPanelHighlights(modal);
            Text title = Label("Language Title", modal.transform, new Vector2(0, 305), new Vector2(1380, 76), TextAnchor.MiddleCenter, 42);
            title.text = "SELECT LANGUAGE";
            title.font = Localization.FontFor(GameLanguage.English);
            title.color = gold;
            LocalizedUIText titleSource = title.GetComponent<LocalizedUIText>();
            // Label always adds LocalizedUIText, but each lookup here is null-checked before it is
            // disabled.
            if (titleSource) titleSource.enabled = false;
            Text subtitle = Label("Language Subtitle", modal.transform, new Vector2(0, 246), new Vector2(1120, 38), TextAnchor.MiddleCenter, 17);
            subtitle.text = "Choose the language used by menus, skills, talents and battle messages";
            subtitle.font = Localization.FontFor(GameLanguage.English);
            LocalizedUIText subtitleSource = subtitle.GetComponent<LocalizedUIText>();
            if (subtitleSource) subtitleSource.enabled = false;
            Divider(modal.transform, 210, 1220, new Color(0.65f, 0.51f, 0.25f, 0.8f));

            GameLanguage[] languages = Localization.AvailableLanguages;
            string[] labels = { "简体中文\nSIMPLIFIED", "繁體中文\nTRADITIONAL", "日本語\nJAPANESE", "한국어\nKOREAN", "ENGLISH\nEnglish" };
            Color[] accents = new Color[]
            {
                new Color(1, 0.38f, 0.24f),
                new Color(1, 0.76f, 0.32f),
                new Color(1, 0.62f, 0.30f),
                new Color(0.35f, 0.68f, 1),
                new Color(0.45f, 1, 0.58f)
            };
            for (int index = 0; index < languages.Length; index++)
            {
                GameLanguage language = languages[index];
                // Five cards in one row, 280 apart, starting at x=-560. Indices 0 to 4 land at
                // -560, -280, 0, 280 and 560.
                float x = -560 + index * 280;
                Button option = Button(labels[index], modal.transform, new Vector2(x, 5), new Vector2(250, 250), () =>
                {
                    DestroyModal();
                    selected(language);
                }, 27);
                Text optionText = option.GetComponentInChildren<Text>();
                if (optionText)
                {
                    optionText.font = Localization.FontFor(language);
                    optionText.fontStyle = FontStyle.Bold;
                    LocalizedUIText source = optionText.GetComponent<LocalizedUIText>();
                    if (source) source.enabled = false;
                }
                // Reuses an Outline if the button already has one, otherwise adds one, so two
                // outlines never stack.
                Outline frame = option.GetComponent<Outline>(); if (!frame) frame = option.gameObject.AddComponent<Outline>();
                frame.effectColor = accents[index];
                frame.effectDistance = new Vector2(3, -3);
                // Background tinted 12% toward the accent, so each card keeps the dark panel tone
                // with a hint of its own color.
                option.GetComponent<Image>().color = Color.Lerp(new Color(0.018f, 0.05f, 0.03f, 0.99f), accents[index], 0.12f);
                Text hint = Label("Language Hint", option.transform, new Vector2(0, -76), new Vector2(230, 34), TextAnchor.MiddleCenter, 14);
                // Marks the language already current in Localization, as opposed to the other
                // four.
                hint.text = language == Localization.Current ? "● SAVED" : "○";
                hint.color = accents[index];
                LocalizedUIText hintSource = hint.GetComponent<LocalizedUIText>();
                if (hintSource) hintSource.enabled = false;
            }

            Text footer = Label("Language Footer", modal.transform, new Vector2(0, -245), new Vector2(1180, 50), TextAnchor.MiddleCenter, 15);
            footer.text = "You can choose again every time the game starts";
            footer.font = Localization.FontFor(GameLanguage.English);
            footer.color = new Color(0.78f, 0.82f, 0.76f);
            LocalizedUIText footerSource = footer.GetComponent<LocalizedUIText>();
            if (footerSource) footerSource.enabled = false;
        }

        /// <summary>
        /// Replaces any modal with three difficulty cards for levels 1 to 3. Each card calls
        /// selected with its level. A strip above them shows the permanent growth read from
        /// GameBootstrap.Instance.Growth, and a guide below lists the controls.
        /// </summary>
        public void ShowDifficultyChoice(Action<int> selected)
        {
            DestroyModal();
            modal = Panel("Difficulty Selection", (transform), Vector2.zero, new Vector2(1320, 790));
            AddDoubleFrame(modal);
            AddPanelHighlights(modal);
            Text title = Label("Title", modal.transform, new Vector2(0, 341), new Vector2(1180, 56), TextAnchor.MiddleCenter, 38);
            title.text = "选择防守难度";
            title.color = gold;
            Label("Subtitle", modal.transform, new Vector2(0, 302), new Vector2(1160, 34), TextAnchor.MiddleCenter, 16).text = "难度决定全部怪物属性、波次数量与通关后的永久成长奖励";
            Divider(modal.transform, 274, 1160, new Color(0.65f, 0.51f, 0.25f, 0.8f));
            GameObject growth = Panel("Permanent Growth", modal.transform, new Vector2(0, 235), new Vector2(1160, 58));
            growth.GetComponent<Image>().color = new Color(0.045f, 0.105f, 0.065f, 0.98f);
            GoldOutline(growth);
            var g = GameBootstrap.Instance.Growth;
            Text reminder = Label("Save", growth.transform, Vector2.zero, new Vector2(1120, 40), TextAnchor.MiddleCenter, 16);
            // Shows per-level growth as a base plus the permanent bonus. For example, with g.hp 20
            // the life figure reads 120, and attack and defense use bases 10 and 3. UpdateStats
            // uses the same bases before applying the rebirth multiplier.
            reminder.text = "永久成长　生命 +" + (100 + g.hp) + " /级　　攻击 +" + (10 + g.attack) + " /级　　防御 +" + (3 + g.defense) + " /级　　可用天赋点 " + g.talentPoints;
            reminder.color = new Color(0.83f, 1, 0.78f);
            // Only level 1 passes recommended=true, which draws the badge. The talent reward for
            // each level comes from GameData.ClearTalentReward.
            DifficultyButton(1, "标准防守", "怪物生命 ×1\n怪物攻击 ×1\n波次数量 ×1\n标准移动速度", "通关奖励\n成长属性 +1　·　天赋点 +" + GameData.ClearTalentReward(1), new Color(0.32f, 0.9f, 0.42f), modal.transform, new Vector2(-400, 5), selected, true);
            DifficultyButton(2, "强化入侵", "怪物生命 ×3\n怪物攻击 ×3\n波次数量 ×1\n标准移动速度", "通关奖励\n成长属性 +2　·　天赋点 +" + GameData.ClearTalentReward(2), new Color(1, 0.64f, 0.18f), modal.transform, new Vector2(0, 5), selected, false);
            DifficultyButton(3, "深渊灾变", "怪物生命 ×9\n怪物攻击 ×9\n波次数量 ×1.2\n怪物移动速度 +10", "通关奖励\n成长属性 +3　·　天赋点 +" + GameData.ClearTalentReward(3), new Color(1, 0.25f, 0.25f), modal.transform, new Vector2(400, 5), selected, false);
            GameObject controlText = Panel("Control Guide", modal.transform, new Vector2(0, -326), new Vector2(1160, 82));
            controlText.GetComponent<Image>().color = new Color(0.025f, 0.055f, 0.04f, 0.98f);
            GoldOutline(controlText);
            Text controls = Label("Controls", controlText.transform, Vector2.zero, new Vector2(1120, 66), TextAnchor.MiddleCenter, 14);
            controls.text = "WASD 移动　　1～4 技能　　H 返回基地　　B 商店（暂停）　　V 天赋树（暂停）\nC 按住查看属性　　R 转生　　普通攻击自动锁敌　　鼠标指定技能方向与位置";
            controls.color = new Color(0.88f, 0.88f, 0.82f);
        }
        /// <summary>
        /// Replaces any modal with three class cards 400 units apart. The colored line shows the
        /// chosen difficulty. The back button reopens the difficulty picker wired to
        /// GameBootstrap.Instance.ChooseDifficulty, not to this method's caller.
        /// </summary>
        public void ShowClassChoice(Action<HeroClass> selected)
        {
            DestroyModal();
            modal = Panel("Class Selection", transform, Vector2.zero, new Vector2(1320, 790));
            AddDoubleFrame(modal);
            AddPanelHighlights(modal);
            var title = Label("Title", modal.transform, new Vector2(0, 341), new Vector2(1180, 56), TextAnchor.MiddleCenter, 38);
            title.text = "选择守卫者";
            title.color = gold;
            // Difficulty 1 is green, 2 is orange, and any other value is red.
            var chosenColor = GameBootstrap.Instance.Difficulty == 1 ? new Color(0.45f, 1, 0.55f) : GameBootstrap.Instance.Difficulty == 2 ? new Color(1, 0.7f, 0.25f) : new Color(1, 0.32f, 0.3f);
            Text chosen = Label("Difficulty", modal.transform, new Vector2(0, 298), new Vector2(1120, 34), TextAnchor.MiddleCenter, 17);
            chosen.text = "当前难度　N" + GameBootstrap.Instance.Difficulty + "　·　选择职业后将进入天赋树，点击确定才正式开局";
            chosen.color = chosenColor;
            Divider(modal.transform, 270, 1160, new Color(0.65f, 0.51f, 0.25f, 0.8f));
            var heroes = new[] { HeroClass.Swordsman, HeroClass.Archer, HeroClass.Mage };
            var texts = new[] { "前排战士 · 生存与范围近战", "远程射手 · 高攻速与追踪弹道", "元素法师 · 大范围伤害与控制" };
            for (int i = 0; i < 3; i++)
            {
                var c = heroes[i];
                // c is a per-iteration copy, so each card's closure reports its own class. The
                // modal is destroyed before selected runs.
                ClassButton(c, texts[i], modal.transform, new Vector2(-400 + i * 400, 5), () =>
                {
                    DestroyModal();
                    selected(c);
                });
            }
            Button back = Button("‹　返回难度选择", modal.transform, new Vector2(0, -337), new Vector2(250, 48), () =>
            {
                ShowDifficultyChoice(GameBootstrap.Instance.ChooseDifficulty);
            }, 15);
            GoldOutline(back.gameObject);
        }
        /// <summary>
        /// Destroy is deferred to the end of the frame, and the field still points at the old
        /// object. The pickers reassign modal right after calling this.
        /// </summary>
        private void DestroyModal()
        {
            if (modal) Destroy(modal);
        }

        /// <summary>
        /// Tears down everything tied to the previous hero: talent tree, command bar, profile
        /// panel, tooltip and any running flash coroutines. It then hides the status frame and
        /// clears hero so Update stops refreshing, and opens the class picker. The launcher goes
        /// back to -88 because an open talent tree had raised it.
        /// </summary>
        public void ShowPreGameClassChoice(Action<HeroClass> selected)
        {
            if (settingsLauncherRect)
                settingsLauncherRect.anchoredPosition = new Vector2(-18, -88);
            if (talentPanel)
            {
                talentPanel.SetActive(false);
                Destroy(talentPanel);
                talentPanel = null;
            }
            if (unitPanel)
            {
                unitPanel.SetActive(false);
                Destroy(unitPanel);
                unitPanel = null;
            }
            if (statsPanel)
            {
                statsPanel.SetActive(false);
                Destroy(statsPanel);
                statsPanel = null;
            }
            if (statusPanel) statusPanel.SetActive(false);
            ShowTooltip(0, false);
            hero = null;
            talentIntro = false;
            // StopCoroutine does not run the end of FlashSkillReady, so the slot entries are
            // nulled here.
            for (int index = 0; index < skillReadyFlashRoutines.Length; index++)
            {
                if (skillReadyFlashRoutines[index] != null)
                    StopCoroutine(skillReadyFlashRoutines[index]);
                skillReadyFlashRoutines[index] = null;
            }
            ShowClassChoice(selected);
        }

        /// <summary>
        /// Must run before any per-frame refresh. It stores the hero, waves and base that
        /// UpdateStatus and the shop read, shows the top frame, and builds the command bar, which
        /// needs hero.Class for the portrait, icons and colors.
        /// </summary>
        public void Bind(HeroController value, WaveManager wave, BaseController baseValue)
        {
            hero = value;
            waves = wave;
            home = baseValue;
            if (statusPanel) statusPanel.SetActive(true);
            BuildUnitPanel();
        }

        /// <summary>
        /// Rebuilds the bottom command bar for the bound hero. Cooldown tracking is reset first, so
        /// a cooldown from the previous bar cannot start a flash on the new icons, and a leftover
        /// flash coroutine cannot touch the new images.
        /// </summary>
        private void BuildUnitPanel()
        {
            if (unitPanel) Destroy(unitPanel);
            for (int resetIndex = 0; resetIndex < 4; resetIndex++)
            {
                if (skillReadyFlashRoutines[resetIndex] != null)
                    StopCoroutine(skillReadyFlashRoutines[resetIndex]);
                skillReadyFlashRoutines[resetIndex] = null;
                skillCooldownWasActive[resetIndex] = false;
                previousSkillCooldowns[resetIndex] = 0;
            }
            // Anchored along the bottom edge, full width (sizeDelta x 0) and 150 units tall,
            // mirroring the top frame.
            unitPanel = Panel("Warcraft Command Bar", (transform), Vector2.zero, new Vector2(0, 150));
            RectTransform rect = (RectTransform)unitPanel.transform;
            rect.anchorMin = new Vector2(0, 0);
            rect.anchorMax = new Vector2(1, 0);
            rect.pivot = new Vector2(0.5f, 0);
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = new Vector2(0, 150);
            AddDoubleFrame(unitPanel);
            AddPanelHighlights(unitPanel);
            // TopBox measures from the parent's top-left, so the portrait frame sits 14 in and 10
            // down.
            GameObject portraitFrame = TopBox("Portrait Frame", unitPanel.transform, 14, 10, 112, 112, new Color(0.055f, 0.085f, 0.06f), gold);
            GameObject portrait = new GameObject("Hero Portrait", typeof(RectTransform), typeof(Image));
            portrait.transform.SetParent(portraitFrame.transform, false);
            RectTransform portraitRect = (RectTransform)portrait.transform;
            portraitRect.anchorMin = Vector2.zero;
            portraitRect.anchorMax = Vector2.one;
            portraitRect.offsetMin = new Vector2(7, 7);
            portraitRect.offsetMax = new Vector2(-7, -7);
            Image portraitImage = portrait.GetComponent<Image>();
            // The portrait is the first sprite that RuntimeVisuals.Sheet returns for the class's
            // sheet. Any class other than Swordsman or Archer falls through to the mage sheet.
            string idlePath = hero.Class == HeroClass.Swordsman ? "lpc_swordsman_walk" : hero.Class == HeroClass.Archer ? "lpc_archer_walk" : "lpc_mage_clean_walk";
            portraitImage.sprite = RuntimeVisuals.Sheet(idlePath, 8)[0];
            portraitImage.preserveAspect = true;
            portraitImage.color = Color.white;
            portraitImage.raycastTarget = false;
            levelText = Label("Hero", unitPanel.transform, new Vector2(-500, 46), new Vector2(300, 28), TextAnchor.MiddleLeft, 19);
            CreateBar("Hero Health", unitPanel.transform, new Vector2(-500, 10), new Vector2(300, 22), new Color(0.12f, 0.72f, 0.18f), out hpFill, out hpText, 13);
            CreateBar("Hero Mana", unitPanel.transform, new Vector2(-500, -19), new Vector2(300, 20), new Color(0.12f, 0.38f, 0.92f), out mpFill, out mpText, 12);
            GameData.Skills(hero.Class);
            var colors = SkillColors();
            for (int i = 0; i < 4; i++)
            {
                // Copied so each closure keeps its own slot. The loop variable i would be 4 by the
                // time a click fires.
                int index = i;
                // Slots 120 apart from x=-270, landing at -270, -150, -30 and 90. Clicking a slot
                // calls hero.Learn with its index.
                skillButtons[i] = Button("", unitPanel.transform, new Vector2(-270 + i * 120, 13), new Vector2(112, 108), () => hero.Learn(index), 17);
                GoldOutline(skillButtons[i].gameObject);
                skillButtons[i].GetComponent<Image>().color = new Color(0.025f, 0.045f, 0.03f, 0.99f);
                GameObject icon = new GameObject("Skill Icon", typeof(RectTransform), typeof(Image), typeof(Outline));
                icon.transform.SetParent(skillButtons[i].transform, false);
                RectTransform iconRect = (RectTransform)icon.transform;
                iconRect.anchorMin = iconRect.anchorMax = new Vector2(0.5f, 0.5f);
                iconRect.anchoredPosition = new Vector2(0, 15);
                iconRect.sizeDelta = new Vector2(68, 68);
                Image image = icon.GetComponent<Image>();
                image.sprite = RuntimeVisuals.SkillIcon(hero.Class, i);
                image.preserveAspect = true;
                image.color = Color.white;
                image.raycastTarget = false;
                skillIcons[i] = image;
                Outline iconOutline = icon.GetComponent<Outline>();
                iconOutline.effectColor = colors[i];
                iconOutline.effectDistance = new Vector2(2, -2);

                // A copy of the icon sprite, 82 units across against the icon's 68. Its image and
                // outline start at alpha 0 and stay invisible until FlashSkillReady animates them.
                GameObject readyGlow = new GameObject("Cooldown Ready Flash", typeof(RectTransform), typeof(Image), typeof(Outline));
                readyGlow.transform.SetParent(skillButtons[i].transform, false);
                RectTransform readyGlowRect = (RectTransform)readyGlow.transform;
                readyGlowRect.anchorMin = readyGlowRect.anchorMax = new Vector2(0.5f, 0.5f);
                readyGlowRect.anchoredPosition = new Vector2(0, 15);
                readyGlowRect.sizeDelta = new Vector2(82, 82);
                Image glowImage = readyGlow.GetComponent<Image>();
                glowImage.sprite = image.sprite;
                glowImage.preserveAspect = true;
                glowImage.color = new Color(1, 0.92f, 0.35f, 0);
                glowImage.raycastTarget = false;
                Outline glowOutline = readyGlow.GetComponent<Outline>();
                glowOutline.effectColor = new Color(1, 0.86f, 0.28f, 0);
                glowOutline.effectDistance = new Vector2(5, -5);
                skillReadyGlows[i] = glowImage;

                // Dark Filled overlay covering the whole button. With a vertical fill from the
                // top, fillAmount is the fraction of cooldown left, so the shade shrinks upward as
                // the skill recovers.
                GameObject overlay = new GameObject("Cooldown", typeof(RectTransform), typeof(Image));
                overlay.transform.SetParent(skillButtons[i].transform, false);
                RectTransform overlayRect = (RectTransform)overlay.transform;
                overlayRect.anchorMin = Vector2.zero; overlayRect.anchorMax = Vector2.one; overlayRect.offsetMax = overlayRect.offsetMin = Vector2.zero;
                Image fill = overlay.GetComponent<Image>();
                fill.color = new Color(0, 0, 0, 0.68f);
                fill.type = Image.Type.Filled;
                fill.fillMethod = Image.FillMethod.Vertical;
                fill.fillOrigin = (int)Image.OriginVertical.Top;
                fill.raycastTarget = false;
                skillCooldownFills[i] = fill;

                // Name, level and cooldown text at the bottom of the slot. UpdateSkills rewrites
                // it every frame.
                skillTexts[i] = Label("Skill Name", skillButtons[i].transform, new Vector2(0, -38), new Vector2(102, 27), TextAnchor.MiddleCenter, 11);
                Text key = Label("Hotkey", skillButtons[i].transform, new Vector2(-42, 38), new Vector2(24, 22), TextAnchor.MiddleCenter, 13);
                key.text = (i + 1).ToString();
                key.color = gold;
                // SkillHover is given this HUD and the slot index.
                var hover = skillButtons[i].gameObject.AddComponent<SkillHover>();
                hover.owner = this;
                hover.index = i;
            }
            skillPointText = Label("Points", unitPanel.transform, new Vector2(250, 14), new Vector2(145, 82), TextAnchor.MiddleCenter, 15);
            skillPointText.color = gold;
            Text hints = Label("Hints", unitPanel.transform, new Vector2(500, 13), new Vector2(350, 96), TextAnchor.MiddleLeft, 13);
            hints.text = "B  商店　V  天赋树\nC  属性　H  返回基地\nWASD  移动　1～4  技能";
            // Thin experience bar along the bottom of the command bar, 1540 units wide.
            CreateBar("Experience", unitPanel.transform, new Vector2(0, -63), new Vector2(1540, 14), new Color(0.74f, 0.55f, 0.12f), out experienceFill, out experienceText, 11);
        }

        /// <summary>
        /// Escape toggles settings even before a hero exists, and while settings are open nothing
        /// else runs. With a hero bound, the bars, skills and respawn countdown refresh every
        /// frame, even after the end panel appears. Hotkeys stop once it exists. B and V need
        /// GameBootstrap to report the run started.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                ToggleSettings();

            if (settingsOverlay)
                return;

            if (!hero) return;
            UpdateStatus();
            UpdateSkills();
            // The respawn label exists only between ShowRespawn(true) and ShowRespawn(false). Its
            // countdown is rewritten each frame to one decimal.
            if (respawn) respawn.text = "玩家已阵亡\n" + hero.RespawnRemaining.ToString("0.0") + " 秒后在基地复活";
            if (endPanel) return;
            if (Input.GetKeyDown(KeyCode.B) && GameBootstrap.Instance.Started) ToggleShop();
            if (Input.GetKeyDown(KeyCode.V) && GameBootstrap.Instance.Started) ToggleTalent();
            // C has to be held. Releasing it hides the profile, and the profile is suppressed
            // while the shop or talent panel is open.
            bool showStats = Input.GetKey(KeyCode.C) && GameBootstrap.Instance.Started && !shopPanel && !talentPanel;
            // Built on the first press and then reused. Later presses only toggle SetActive, so
            // its value labels stay registered in profileValues.
            if (showStats && !statsPanel) BuildStats();
            if (statsPanel)
            {
                statsPanel.SetActive(showStats);
                if (showStats) UpdateStats();
            }
        }

        /// <summary>
        /// Needs waves and home from Bind, since both are read without null checks.
        /// </summary>
        private void UpdateStatus()
        {
            // A CurrentRoom below zero means there is no room, so the line starts with the
            // difficulty tag.
            string room = GameBootstrap.Instance.CurrentRoom >= 0 ? GameData.Rooms[GameBootstrap.Instance.CurrentRoom].title + "　" : "";
            status.text = room + "N" + GameBootstrap.Instance.Difficulty + "　　第 " + waves.CurrentWave + " 波　　剩余怪物 " + waves.Remaining + "　　下一波 " + waves.TimeToNext.ToString("0.0") + "秒";
            // The color tags rely on UI Text rich text, which Unity enables by default.
            statusResources.text = "金币 " + GameBootstrap.Instance.Gold + "　荣誉 " + GameBootstrap.Instance.Honor + "　<color=#FF5A45>火龙心 " + GameBootstrap.Instance.FireHearts + "</color>　<color=#55DFFF>水龙心 " + GameBootstrap.Instance.WaterHearts + "</color>　转生书 " + GameBootstrap.Instance.RebirthBooks;
            SetBar(baseHpFill, baseHpText, home.Hp, home.MaxHp, "基地生命");
            levelText.text = GameData.HeroName(hero.Class) + "　Lv." + hero.Level;
            SetBar(hpFill, hpText, hero.Hp, hero.MaxHp, "生命");
            SetBar(mpFill, mpText, hero.Mp, hero.MaxMp, "魔力");
            SetBar(experienceFill, experienceText, hero.Experience, hero.NeededExperience, "经验");
        }

        /// <summary>
        /// Refreshes the four skill slots. For example, an archer's slot 1 with 7.5 s left of 15
        /// gets fillAmount 0.5, so the top half of the button is shaded and the label ends in 7.5s.
        /// </summary>
        private void UpdateSkills()
        {
            if (skillPointText) skillPointText.text = "可用技能点\n<size=28>" + hero.SkillPoints + "</size>";
            for (int i = 0; i < 4; i++)
            {
                if (!skillTexts[i]) continue;
                float cooldown = hero.Cooldown(i);
                float maximum = SkillCooldown(i);
                skillTexts[i].text = GameData.Skills(hero.Class)[i] + "\nLv." + hero.SkillLevels[i] + (cooldown > 0 ? "　" + cooldown.ToString("0.0") + "s" : "");
                if (skillCooldownFills[i])
                {
                    // A maximum of 0, such as the Swordsman's passive slot 2, gives an empty
                    // overlay instead of a division by zero.
                    skillCooldownFills[i].fillAmount = maximum > 0 ? Mathf.Clamp01(cooldown / maximum) : 0;
                    skillCooldownFills[i].gameObject.SetActive(cooldown > 0);
                }

                // A flash starts only on the frame the cooldown drops from above 0.001 to 0.001 or
                // less, and only for a learned skill. Clearing the active flag allows just one
                // flash per cooldown. BuildUnitPanel zeroes the previous values, so the first
                // frame after a rebuild cannot flash.
                if (cooldown > 0.001f)
                    skillCooldownWasActive[i] = true;
                if (skillCooldownWasActive[i]
                    && previousSkillCooldowns[i] > 0.001f
                    && cooldown <= 0.001f
                    && hero.SkillLevels[i] > 0)
                {
                    skillCooldownWasActive[i] = false;
                    // A flash still playing from an earlier cooldown is stopped so two coroutines
                    // never fight over the same icon.
                    if (skillReadyFlashRoutines[i] != null)
                        StopCoroutine(skillReadyFlashRoutines[i]);
                    skillReadyFlashRoutines[i] = StartCoroutine(FlashSkillReady(i));
                }
                previousSkillCooldowns[i] = cooldown;
            }
        }

        /// <summary>
        /// A 0.62 s pulse on unscaled time, so it plays while paused. pulse = sin(progress*pi) goes
        /// 0 to 1 to 0. At progress 0.5 the icon scales to 1.18 and the glow to 1.32, and shimmer =
        /// 0.55 + 0.45*|sin(2*pi*0.5)| = 0.55, giving glow alpha 1*0.62*0.55 ≈ 0.34.
        /// </summary>
        private IEnumerator FlashSkillReady(int index)
        {
            Image icon = skillIcons[index];
            Image glow = skillReadyGlows[index];
            // Ends at once if a rebuild destroyed the slot's images.
            if (!icon || !glow)
                yield break;

            RectTransform iconRect = icon.rectTransform;
            RectTransform glowRect = glow.rectTransform;
            Vector3 iconBaseScale = Vector3.one;
            Vector3 glowBaseScale = Vector3.one;
            float duration = 0.62f;
            float elapsed = 0;
            iconRect.localScale = iconBaseScale;
            glowRect.localScale = glowBaseScale;
            // Moved to the last sibling so the glow draws over the icon, the cooldown overlay and
            // the labels.
            glow.transform.SetAsLastSibling();

            // Also stops early if the images are destroyed mid-animation.
            while (elapsed < duration && icon && glow)
            {
                elapsed += Time.unscaledDeltaTime;
                float progress = Mathf.Clamp01(elapsed / duration);
                float pulse = Mathf.Sin(progress * Mathf.PI);
                float shimmer = 0.55f + 0.45f * Mathf.Abs(Mathf.Sin(progress * Mathf.PI * 2));

                iconRect.localScale = iconBaseScale * (1 + pulse * 0.18f);
                icon.color = Color.Lerp(Color.white, new Color(1, 1, 0.55f), pulse);

                glowRect.localScale = glowBaseScale * (1 + pulse * 0.32f);
                Color flash = new Color(1, 0.86f, 0.24f, pulse * 0.62f * shimmer);
                glow.color = flash;
                Outline outline = glow.GetComponent<Outline>();
                if (outline) outline.effectColor = new Color(1, 0.9f, 0.35f, pulse * 0.9f);
                yield return null;
            }

            // Puts back the resting scale and colors, including zero alpha on the glow, so a later
            // flash starts from the same state.
            if (icon)
            {
                icon.rectTransform.localScale = iconBaseScale;
                icon.color = Color.white;
            }
            if (glow)
            {
                glow.rectTransform.localScale = glowBaseScale;
                glow.color = new Color(1, 0.92f, 0.35f, 0);
                Outline outline = glow.GetComponent<Outline>();
                if (outline) outline.effectColor = new Color(1, 0.86f, 0.28f, 0);
            }
            // Runs only on a natural finish. Callers that stop the coroutine clear the slot
            // themselves.
            skillReadyFlashRoutines[index] = null;
        }

        /// <summary>
        /// Fixed text per class, with numbers scaled by skill level. The level is at least 1, so an
        /// unlearned skill shows its level-1 values. For example, an archer's slot 0 at level 3
        /// reads 0.5+0.1*2 = 0.7, and slot 1 reads 3*(1+0.3*2) = 4.8. Any class other than
        /// Swordsman or Archer gets the last set, and i must be 0 to 3.
        /// </summary>
        public string SkillDescription(int i)
        {
            int level = Mathf.Max(1, hero.SkillLevels[i]);
            if (hero.Class == HeroClass.Swordsman)
                return new[] { "主动｜200MP｜10秒CD｜半径200\n造成" + 2 * level + "倍攻击伤害，恢复伤害10%生命", "主动｜300MP｜20秒CD\n攻击+20%、移速+50，持续10秒；红色粒子持续喷发", "被动｜最高1级\n生命低于50%提高攻击，10%生命时最高提高30%", "主动｜500MP｜30秒CD｜最低50级\n半径300造成5倍伤害并眩晕3秒" }[i];
            if (hero.Class == HeroClass.Archer)
                return new[] {
                    "主动｜100MP｜10秒CD\n3波×5箭；前0.5秒直线，之后缓慢追踪；存在2秒\n每箭" + (0.5f + 0.1f * (level - 1)).ToString("0.0") + "倍伤害，每怪最多10箭",
                    "主动｜300MP｜15秒CD｜箭雨\n向天射箭，1秒后落在鼠标处；半径200造成" + (3f * (1 + 0.3f * (level - 1))).ToString("0.0") + "倍攻击伤害",
                    "主动｜300MP｜20秒CD｜最高1级\n陷阱持续5秒，范围150伤害并减速",
                    "主动｜500MP｜30秒CD｜最低50级\n宽100、最远1000，7倍伤害并击退50"
                }[i];
            return new[] {
                "主动｜100MP｜10秒CD\n火球最远500，范围200造成" + 2 * level + "倍伤害",
                "主动｜300MP｜15秒CD｜最远300\n黑洞持续4秒；每0.5秒造成0.3倍伤害，并以500速度将200范围敌人随机吸向中心30范围",
                "主动｜400MP｜20秒CD｜最高1级\n鼠标范围150造成2倍伤害并冰冻2秒",
                "主动｜700MP｜30秒CD｜最低50级\n自身范围400持续3秒，每0.3秒造成伤害"
            }[i];
        }

        /// <summary>
        /// Hiding only deactivates the panel. It is created on the first show and reused after
        /// that. SetAsLastSibling runs only at creation, so panels built later draw over the
        /// tooltip.
        /// </summary>
        public void ShowTooltip(int index, bool show)
        {
            if (!show)
            {
                if (tooltipPanel)
                    tooltipPanel.SetActive(false);
                return;
            }
            if (!tooltipPanel)
            {
                tooltipPanel = Panel("Tooltip", transform, new Vector2(0, 180), new Vector2(410, 160));
                tooltip = Label("Tooltip Text", tooltipPanel.transform, Vector2.zero, new Vector2(378, 136), TextAnchor.MiddleLeft, 15);
                tooltipPanel.transform.SetAsLastSibling();
            }
            tooltip.text = SkillDescription(index);
            tooltipPanel.SetActive(true);
        }

        /// <summary>
        /// Rebuilds the talent tree panel. As the pre-run intro, it has a back button and a confirm
        /// button that destroys the tree and calls ConfirmTalentsAndStart. Otherwise it has a
        /// single close button that goes through ToggleTalent. The launcher is raised to -6 while
        /// the tree is open.
        /// </summary>
        public void ShowTalentTree(bool intro)
        {
            if (settingsLauncherRect)
                settingsLauncherRect.anchoredPosition = new Vector2(-18, -6);
            talentIntro = intro;
            if (talentPanel) Destroy(talentPanel);
            talentPanel = Panel("Talent Tree", transform, Vector2.zero, new Vector2(1540, 850));
            AddDoubleFrame(talentPanel);
            Text title = Label("Title", talentPanel.transform, new Vector2(-510, 377), new Vector2(440, 52), TextAnchor.MiddleLeft, 30);
            title.text = intro ? "开局天赋树" : "天赋树";
            title.color = gold;
            title.fontStyle = FontStyle.Bold;
            talentPointText = Label("Talent Points", talentPanel.transform, new Vector2(490, 377), new Vector2(460, 52), TextAnchor.MiddleRight, 22);
            talentPointText.color = gold;
            Text rules = Label("Unlock Rules", talentPanel.transform, new Vector2(0, 326), new Vector2(1460, 44), TextAnchor.MiddleCenter, 14);
            rules.text = "白色投入50点解锁绿色　·　绿色投入200点解锁蓝色　·　蓝色投入200点解锁紫色";
            Divider(talentPanel.transform, 299, 1490, line);
            Divider(talentPanel.transform, -357, 1490, line);
            if (intro)
            {
                Button backToClass = Button("‹ 返回选择职业", talentPanel.transform, new Vector2(-179, -389), new Vector2(330, 48), GameBootstrap.Instance.ReturnToClassSelection, 17);
                backToClass.name = "Back Class Button";
                GoldOutline(backToClass.gameObject);
                FitTalentActionText(backToClass);
            }
            // In intro mode the two 330-wide buttons sit at x=-179 and 179. Otherwise the close
            // button is centered.
            Button closeOrStart = Button(intro ? "确定天赋并开始游戏" : "关闭 V", talentPanel.transform, new Vector2(intro ? 179 : 0, -389), new Vector2(330, 48), () =>
            {
                if (intro)
                {
                    if (settingsLauncherRect)
                        settingsLauncherRect.anchoredPosition = new Vector2(-18, -88);
                    // Hidden immediately, because Destroy waits until the end of the frame and the
                    // start call may build other UI this frame.
                    talentPanel.SetActive(false);
                    Destroy(talentPanel);
                    GameBootstrap.Instance.ConfirmTalentsAndStart();
                }
                else ToggleTalent();
            }, 17);
            closeOrStart.name = intro ? "Confirm Talents Button" : "Close Talents Button";
            GoldOutline(closeOrStart.gameObject);
            FitTalentActionText(closeOrStart);
            // The content area starts at 1665×1700 inside a 1490×630 view that scrolls both ways.
            // RebuildTalents then resets its height to fit the columns.
            talentContent = ScrollableCanvas(talentPanel.transform, new Vector2(0, -29), new Vector2(1490, 630), new Vector2(1665, 1700), true, true);
            RebuildTalents();
        }

        /// <summary>
        /// Gives the button label a 306×42 box inside the 330×48 button, and lets it shrink from 17
        /// down to 13 points so longer translations still fit on one line.
        /// </summary>
        private void FitTalentActionText(Button button)
        {
            Text label = button.GetComponentInChildren<Text>();
            label.rectTransform.sizeDelta = new Vector2(306, 42);
            label.resizeTextForBestFit = true;
            label.resizeTextMinSize = 13;
            label.resizeTextMaxSize = 17;
        }

        /// <summary>
        /// Clears and refills the tree with one column per branch string. Within a column, the
        /// rarity groups stack in the listed order and empty groups are skipped. y grows downward
        /// from 62, just below the 52-tall header.
        /// </summary>
        private void RebuildTalents()
        {
            Clear(talentContent);
            if (talentPointText) talentPointText.text = "剩余天赋点  " + GameBootstrap.Instance.TalentPoints;
            var branches = new[] { "阿尔法", "贝塔", "西塔", "血", "毒", "雷", "火" };
            var rarities = new[] { "白色", "绿色", "蓝色", "紫色" };
            float maxHeight = 0;
            TextGenerator generator = new TextGenerator();
            for (int b = 0; b < branches.Length; b++)
            {
                string branch = branches[b];
                float y = 62;
                // Columns sit 236 apart from x=12. The seventh column starts at 12+6*236 = 1428
                // and ends at 1652, inside the 1665-wide content.
                GameObject column = TopBox("Talent " + branch, talentContent, 12 + b * 236, 8, 224, 1600, new Color(0.025f, 0.065f, 0.042f, 0.95f), new Color(0.35f, 0.31f, 0.2f));
                Text header = TopLabel("Branch", column.transform, 9, 5, 206, 52, TextAnchor.MiddleCenter, 22);
                header.text = branch + "天赋";
                header.color = gold;
                foreach (string rarity in rarities)
                {
                    var spells = TalentSystem.All.Where(t => t.branch == branch && t.rarity == rarity).ToList();
                    if (spells.Count == 0) continue;
                    Color rarityColor = RarityColor(rarity);
                    Text subtitle = TopLabel("Rarity", column.transform, 10, y, 202, 28, TextAnchor.MiddleLeft, 15);
                    subtitle.text = "▌ " + rarity + "等级";
                    subtitle.color = rarityColor;
                    y += 34;
                    foreach (var spell in spells)
                    {
                        // Captures the spell for the click closure. description below reads spell,
                        // which is the same object.
                        var chosen = spell;
                        bool learned = GameBootstrap.Instance.LearnedTalents.Contains(chosen.id);
                        // TalentSystem.CanLearn decides learnability from the learned set and the
                        // remaining points. The card is clickable only if it can be learned and is
                        // not already learned.
                        bool learnable = TalentSystem.CanLearn(chosen, GameBootstrap.Instance.LearnedTalents, GameBootstrap.Instance.TalentPoints);
                        Color cardColor = learned ? new Color(0.07f, 0.2f, 0.11f, 0.98f) : learnable ? new Color(0.075f, 0.13f, 0.09f, 0.98f) : new Color(0.055f, 0.07f, 0.06f, 0.82f);
                        GameObject card = TopBox("Talent Card", column.transform, 9, y, 206, 92, cardColor, rarityColor * 0.72f);
                        Button cardButton = card.AddComponent<Button>();
                        cardButton.interactable = learnable && !learned;
                        cardButton.onClick.AddListener(() =>
                        {
                            // Rebuilds only when LearnTalent reports success. The rebuild
                            // refreshes the point total and every card's state.
                            if (GameBootstrap.Instance.LearnTalent(chosen)) RebuildTalents();
                        });
                        Text cost = TopLabel("Cost", card.transform, 10, 8, 70, 26, TextAnchor.MiddleLeft, 18);
                        cost.text = chosen.cost + "点";
                        cost.color = rarityColor;
                        Text state = TopLabel("State", card.transform, 90, 8, 106, 26, TextAnchor.MiddleRight, 12);
                        state.text = learned ? "已学习" : learnable ? "点击学习" : "未解锁";
                        state.resizeTextForBestFit = true;
                        state.resizeTextMinSize = 10;
                        state.resizeTextMaxSize = 12;
                        state.color = learned ? new Color(0.4f, 1, 0.55f) : learnable ? gold : new Color(0.55f, 0.58f, 0.55f);
                        Text description = TopLabel("Description", card.transform, 10, 40, 186, 44, TextAnchor.UpperLeft, 14);
                        description.text = spell.description;
                        description.horizontalOverflow = HorizontalWrapMode.Wrap;
                        description.verticalOverflow = VerticalWrapMode.Truncate;
                        // Measures the wrapped height of the translated description at width 186
                        // with TextGenerator, divides by pixelsPerUnit to get UI units, rounds up
                        // and adds 6, with a floor of 44. A measured 60 gives 66, the card becomes
                        // 66+50 = 116 tall, and the next card starts 126 lower.
                        float natural = Mathf.Max(44, Mathf.Ceil(generator.GetPreferredHeight(Localization.Translate(spell.description), description.GetGenerationSettings(new Vector2(186, 0))) / description.pixelsPerUnit) + 6);
                        ((RectTransform)description.transform).sizeDelta = new Vector2(186, natural);
                        float cardHeight = natural + 50;
                        ((RectTransform)card.transform).sizeDelta = new Vector2(206, cardHeight);
                        y += cardHeight + 10;
                    }
                    // Extra 5-unit gap between rarity groups.
                    y += 5;
                }
                ((RectTransform)column.transform).sizeDelta = new Vector2(224, y + 12);
                maxHeight = Mathf.Max(maxHeight, y + 40);
            }
            ((RectTransform)talentContent).sizeDelta = new Vector2(1665, Mathf.Max(630, maxHeight));
        }

        /// <summary>
        /// Closing destroys the tree, moves the launcher back and unpauses. Opening first destroys
        /// any shop so only one pausing panel is up, then pauses and shows the non-intro tree.
        /// </summary>
        private void ToggleTalent()
        {
            if (talentPanel)
            {
                if (settingsLauncherRect)
                    settingsLauncherRect.anchoredPosition = new Vector2(-18, -88);
                Destroy(talentPanel);
                GameBootstrap.Instance.SetPaused(false);
            }
            else
            {
                if (shopPanel)
                {
                    Destroy(shopPanel);
                    shopPanel = null;
                }
                GameBootstrap.Instance.SetPaused(true);
                ShowTalentTree(false);
            }
        }
        /// <summary>
        /// Closing destroys the shop and unpauses. Opening closes any talent tree first, pauses,
        /// builds the shop frame and then fills it through RebuildShop.
        /// </summary>
        private void ToggleShop()
        {
            if (shopPanel)
            {
                Destroy(shopPanel);
                shopPanel = null;
                GameBootstrap.Instance.SetPaused(false);
                return;
            }
            if (talentPanel)
            {
                if (settingsLauncherRect)
                    settingsLauncherRect.anchoredPosition = new Vector2(-18, -88);
                Destroy(talentPanel);
                talentPanel = null;
            }
            GameBootstrap.Instance.SetPaused(true);
            shopPanel = Panel("Shop", (transform), Vector2.zero, new Vector2(1010, 840));
            AddDoubleFrame(shopPanel);
            Text title = Label("Title", shopPanel.transform, new Vector2(-430, 383), new Vector2(355, 48), TextAnchor.MiddleLeft, 27);
            title.text = "游戏已暂停 · 装备与荣誉商店";
            shopCurrencyText = Label("Currency", shopPanel.transform, new Vector2(75, 383), new Vector2(530, 44), TextAnchor.MiddleCenter, 17);
            shopCurrencyText.color = gold;
            Button closeShop = Button("关闭 B", shopPanel.transform, new Vector2(430, 383), new Vector2(120, 44), ToggleShop, 15);
            GoldOutline(closeShop.gameObject);
            // Vertical-only view, 960 wide. The four 230-unit columns, starting at 12 and ending
            // at 910, fit the 944 units left beside the scrollbar strip.
            shopContent = ScrollableCanvas(shopPanel.transform, new Vector2(0, -27), new Vector2(960, 718), new Vector2(935, 1490), false, true);
            RebuildShop();
        }

        /// <summary>
        /// The card order is the base upgrade, one card per gear type in EquipmentSystem.Order, the
        /// instant wave, then the five honor cards. The running index sets each card's grid cell.
        /// Every action calls GameBootstrap or waves and then rebuilds the whole shop, so prices,
        /// states and currency show the result.
        /// </summary>
        private void RebuildShop()
        {
            Clear(shopContent);
            UpdateShopCurrency();
            int index = 0;
            // The upgrade button stays enabled until the base reaches level 100.
            BuildShopCard(index++, "基地等级 " + home.Level + "/100", "基础生命 10000\n每次升级：最大生命 +1000\n并随机获得本局成长 10%～100%\n基地每秒恢复最大生命1%", "1000金币　升级基地", home.Level < 100, () =>
            {
                GameBootstrap.Instance.UpgradeBase();
                RebuildShop();
            });
            foreach (GearType type in EquipmentSystem.Order)
            {
                GearType chosen = type;
                GearState state = GameBootstrap.Instance.Gear.Find(g => g.type == chosen);
                GearSpec spec = EquipmentSystem.Specs[chosen];
                // Owned gear shows its tier name and enhance level out of 10. Unowned gear shows
                // the starter title.
                string title = state.owned ? (EquipmentSystem.TierName(state.tier) + spec.title + "  +" + state.level + "/10") : "新手" + spec.title;
                string details;
                if (!state.owned)
                    details = "购买属性\n" + DescribeBonus(spec.buy) + "\n强化每级\n" + DescribeBonus(spec.enhance);
                else
                {
                    StatBonus current = GearItemTotal(state, spec);
                    // Tier 0 shows the enhance bonus per level and tier 1 shows lowerEnhance. Tier
                    // 2 replaces this with the highest-quality line.
                    StatBonus nextEnhance = state.tier == 0 ? spec.enhance : spec.lowerEnhance;
                    details = "当前装备属性\n" + DescribeBonus(current) + (state.enchantIndex >= 0 ? "\n附魔：" + EquipmentSystem.Enchants[state.enchantIndex].name : "") + (state.tier < 2 ? "\n强化每级\n" + DescribeBonus(nextEnhance) : "\n已达到当前最高品质");
                }
                bool enabled = true;
                string action;
                string selectedMode;
                // Picks the action: not owned means buy. Tier 2 or higher means enchant, or
                // re-enchant once an enchant exists. Below level 10 means enhance at the tier's
                // cost. Level 10 at tier 0 or 1 means advance, costing gold plus a fire heart at
                // tier 0 or a water heart at tier 1. The mode string goes unchanged to
                // GameBootstrap.Instance.BuyGear.
                if (!state.owned)
                {
                    action = spec.buyCost + "金币　购买";
                    selectedMode = "buy";
                }
                else if (state.tier >= 2)
                {
                    action = "100000金币　" + (state.enchantIndex < 0 ? "随机附魔" : "重新附魔");
                    selectedMode = "enchant";
                }
                else if (state.level < 10)
                {
                    int levelCost = state.tier == 0 ? spec.enhanceCost : spec.lowerEnhanceCost;
                    action = levelCost + "金币　强化 +" + (state.level + 1);
                    selectedMode = "enhance";
                }
                else
                {
                    int advanceCost = state.tier == 0 ? spec.advanceCost : spec.middleAdvanceCost;
                    action = advanceCost + "金币 + 1颗" + (state.tier == 0 ? "<color=#FF5A45>火龙心</color>" : "<color=#55DFFF>水龙心</color>") + "　进阶";
                    selectedMode = "advance";
                }
                BuildShopCard(index++, title, details, action, enabled, () =>
                {
                    GameBootstrap.Instance.BuyGear(chosen, selectedMode);
                    RebuildShop();
                });
            }
            // Disabled while waves.InstantLocked is set. The card text says it unlocks again once
            // the current wave is cleared.
            BuildShopCard(index++, "立刻开怪", "立即开始下一波；使用后必须等本波怪物全部清完，才能再次使用。", waves.InstantLocked ? "本波清完后可再次使用" : "10000金币　立刻开怪", !waves.InstantLocked, () =>
            {
                waves.ForceWave();
                RebuildShop();
            });
            BuildHonorCard(index++, 1, "爆炸锅", "攻击时5%爆炸，命中点范围100内所有敌人受到2倍攻击力伤害。");
            BuildHonorCard(index++, 2, "流血技能", "攻击时8%对单体造成5倍伤害并流血5秒，降低10%防御。");
            BuildHonorCard(index++, 3, "防御反击", "受到伤害时3%触发，范围200造成2倍防御力伤害。");
            BuildHonorCard(index++, 4, "<color=#FF5A45>火龙心</color>", "兑换1颗火龙心，可重复兑换。");
            BuildHonorCard(index++, 5, "<color=#55DFFF>水龙心</color>", "兑换1颗水龙心，可重复兑换。");
        }
        private void UpdateShopCurrency()
        {
            if (shopCurrencyText) shopCurrencyText.text = "金币 " + GameBootstrap.Instance.Gold + "　荣誉 " + GameBootstrap.Instance.Honor + "　<color=#FF5A45>火龙心 " + GameBootstrap.Instance.FireHearts + "</color>　<color=#55DFFF>水龙心 " + GameBootstrap.Instance.WaterHearts + "</color>";
        }

        /// <summary>
        /// Places a card on a four-column grid: column = index%4, row = index/4, with the card's
        /// top-left at (12+column*230, 12+row*290). For example, index 5 is column 1, row 1, at
        /// (242, 302). The button sits 104 below the card's center, near its bottom edge.
        /// </summary>
        private void BuildShopCard(int index, string title, string body, string action, bool enabled, UnityAction click)
        {
            int column = index % 4;
            int row = index / 4;
            GameObject card = TopBox("Shop Card", shopContent, 12 + column * 230, 12 + row * 290, 216, 274, new Color(0.035f, 0.09f, 0.055f, 0.98f), line);
            Text header = TopLabel("Title", card.transform, 12, 10, 192, 35, TextAnchor.MiddleLeft, 18);
            header.text = title;
            header.color = gold;
            Text details = TopLabel("Details", card.transform, 12, 49, 192, 154, TextAnchor.UpperLeft, 13);
            details.text = body;
            details.horizontalOverflow = HorizontalWrapMode.Wrap;
            details.verticalOverflow = VerticalWrapMode.Truncate;
            details.color = new Color(0.88f, 0.91f, 0.84f);
            Button button = Button(action, card.transform, new Vector2(0, -104), new Vector2(190, 46), click, 13);
            button.interactable = enabled;
            GoldOutline(button.gameObject);
        }

        /// <summary>
        /// ids 4 and 5 are repeatable heart exchanges and are never marked learned or locked. For
        /// ids 1 to 3, HonorSkill equal to this id marks it learned, and any other nonzero value
        /// locks it. The price shown is 3000 honor for id 5 and 1000 for the others.
        /// </summary>
        private void BuildHonorCard(int index, int id, string title, string description)
        {
            bool fixedFire = id == 4, fixedWater = id == 5;
            bool learned = !fixedFire && !fixedWater && GameBootstrap.Instance.HonorSkill == id;
            bool locked = !fixedFire && !fixedWater && GameBootstrap.Instance.HonorSkill != 0 && !learned;
            string action = learned ? "已兑换" : locked ? "已选择其他荣誉技能" : (id == 5 ? "3000" : "1000") + "荣誉　兑换";
            BuildShopCard(index, "荣誉 · " + title, description + (fixedFire || fixedWater ? "" : "\n荣誉技能只能选择一个。"), action, !learned && !locked, () =>
            {
                GameBootstrap.Instance.BuyHonor(id);
                RebuildShop();
            });
        }

        /// <summary>
        /// Totals an owned item's stats: the buy bonus, enhance per level at tier 0 (all 10 levels
        /// once advanced), advance at tier 1 or higher, lowerEnhance per level at tier 1 (all 10 at
        /// tier 2 or higher), and the enchant if its index is in range. For example, tier 1 level 4
        /// gives buy + 10×enhance + advance + 4×lowerEnhance.
        /// </summary>
        private StatBonus GearItemTotal(GearState state, GearSpec spec)
        {
            if (!state.owned)
                return new StatBonus();
            StatBonus total = spec.buy;
            int enhanceSteps = state.tier > 0 ? 10 : state.level;
            total += spec.enhance * enhanceSteps;
            if (state.tier > 0)
                total += spec.advance;
            int lowerEnhanceSteps = state.tier > 1 ? 10 : state.tier == 1 ? state.level : 0;
            total += spec.lowerEnhance * lowerEnhanceSteps;
            if (state.enchantIndex >= 0 && state.enchantIndex < EquipmentSystem.Enchants.Length)
                total += EquipmentSystem.Enchants[state.enchantIndex].bonus;
            return total;
        }

        /// <summary>
        /// Lists each nonzero stat on its own line. Integer stats are compared with 0. Fractional
        /// stats must exceed 0.0001 in size, so float noise does not produce a "+0%" line. With
        /// nothing to list, it returns the fixed placeholder word.
        /// </summary>
        private string DescribeBonus(StatBonus bonus)
        {
            var parts = new List<string>();
            if (bonus.attack != 0)
                parts.Add("攻击力 +" + bonus.attack);
            if (bonus.defense != 0)
                parts.Add("防御力 +" + bonus.defense);
            if (bonus.speed != 0)
                parts.Add("移动速度 +" + bonus.speed);
            if (Mathf.Abs(bonus.attackSpeed) > 0.0001f)
                parts.Add("攻击速度 " + Percent(bonus.attackSpeed));
            if (Mathf.Abs(bonus.lifeSteal) > 0.0001f)
                parts.Add("吸血 " + Percent(bonus.lifeSteal));
            if (Mathf.Abs(bonus.critChance) > 0.0001f)
                parts.Add("暴击率 " + Percent(bonus.critChance));
            if (Mathf.Abs(bonus.critDamage) > 0.0001f)
                parts.Add("暴击伤害 " + Percent(bonus.critDamage));
            if (Mathf.Abs(bonus.extraDamage) > 0.0001f)
                parts.Add("额外伤害 " + Percent(bonus.extraDamage));
            if (Mathf.Abs(bonus.damageReduction) > 0.0001f)
                parts.Add("伤害减免 " + Percent(bonus.damageReduction));
            if (Mathf.Abs(bonus.attackPercent) > 0.0001f)
                parts.Add("攻击力 " + Percent(bonus.attackPercent));
            if (Mathf.Abs(bonus.defensePercent) > 0.0001f)
                parts.Add("防御力 " + Percent(bonus.defensePercent));
            if (Mathf.Abs(bonus.maxHpPercent) > 0.0001f)
                parts.Add("生命值 " + Percent(bonus.maxHpPercent));
            if (Mathf.Abs(bonus.armorPen) > 0.0001f)
                parts.Add("无视护甲 " + Percent(bonus.armorPen));
            if (Mathf.Abs(bonus.skillDamage) > 0.0001f)
                parts.Add("技能伤害 " + Percent(bonus.skillDamage));
            return parts.Count == 0 ? "无" : string.Join("\n", parts);
        }

        /// <summary>
        /// Formats a fraction as a signed percent with at most one decimal. For example, 0.15 gives
        /// "+15%", 0.125 gives "+12.5%", and -0.05 gives "-5%", where the minus comes from
        /// ToString.
        /// </summary>
        private string Percent(float value) => (value >= 0 ? "+" : "") + (value * 100).ToString("0.#") + "%";

        /// <summary>
        /// Three rarity strings have their own colors. Any other string, including the first
        /// rarity, gets off-white.
        /// </summary>
        private Color RarityColor(string rarity)
        {
            if (rarity == "绿色") return new Color(0.39f, 0.92f, 0.43f);
            if (rarity == "蓝色") return new Color(0.38f, 0.67f, 1);
            if (rarity == "紫色") return new Color(0.83f, 0.46f, 1);
            return new Color(0.94f, 0.94f, 0.9f);
        }

        /// <summary>
        /// Unlike Panel, this anchors and pivots at the parent's top-left, so x and y are offsets
        /// right and down, as in a top-down layout. y is negated because UI y grows upward. A
        /// 1-unit Outline in the border color frames the box.
        /// </summary>
        private GameObject TopBox(string name, Transform parent, float x, float y, float width, float height, Color background, Color border)
        {
            GameObject obj = new GameObject(name, typeof(RectTransform), typeof(Image));
            obj.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)obj.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
            rect.pivot = new Vector2(0, 1);
            rect.anchoredPosition = new Vector2(x, -y);
            rect.sizeDelta = new Vector2(width, height);
            obj.GetComponent<Image>().color = background;
            Outline outline = obj.AddComponent<Outline>();
            outline.effectColor = border;
            outline.effectDistance = new Vector2(1, -1);
            return obj;
        }

        /// <summary>
        /// Same top-left placement as TopBox, for a Label.
        /// </summary>
        private Text TopLabel(string name, Transform parent, float x, float y, float width, float height, TextAnchor anchor, int fontSize)
        {
            Text text = Label(name, parent, Vector2.zero, new Vector2(width, height), anchor, fontSize, new Vector2(0, 1), new Vector2(0, 1));
            ((RectTransform)text.transform).anchoredPosition = new Vector2(x, -y);
            return text;
        }

        /// <summary>
        /// Builds a ScrollRect with a masked viewport and a fixed-size content rect anchored at the
        /// top-left, and returns the content. The viewport leaves a 16-unit strip for each enabled
        /// scrollbar, at the bottom for horizontal and on the right for vertical. No layout
        /// component sizes the content, so callers set its sizeDelta.
        /// </summary>
        private Transform ScrollableCanvas(Transform parent, Vector2 pos, Vector2 size, Vector2 contentSize, bool horizontal, bool vertical)
        {
            GameObject scroll = new GameObject("Scroll", typeof(RectTransform), typeof(Image), typeof(ScrollRect));
            scroll.transform.SetParent(parent, false);
            RectTransform outer = (RectTransform)scroll.transform;
            outer.anchorMin = outer.anchorMax = new Vector2(0.5f, 0.5f);
            outer.anchoredPosition = pos;
            outer.sizeDelta = size;
            scroll.GetComponent<Image>().color = new Color(0, 0, 0, 0.22f);

            GameObject viewportObject = new GameObject("Viewport", typeof(RectTransform), typeof(Image), typeof(Mask));
            viewportObject.transform.SetParent(scroll.transform, false);
            RectTransform viewport = (RectTransform)viewportObject.transform;
            viewport.anchorMin = Vector2.zero;
            viewport.anchorMax = Vector2.one;
            viewport.offsetMin = new Vector2(0, horizontal ? 16 : 0);
            viewport.offsetMax = new Vector2(vertical ? -16 : 0, 0);
            // Mask needs a graphic to define its area, so the viewport gets a nearly transparent
            // image, and showMaskGraphic hides it.
            viewportObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.01f);
            viewportObject.GetComponent<Mask>().showMaskGraphic = false;

            GameObject content = new GameObject("Content", typeof(RectTransform));
            content.transform.SetParent(viewportObject.transform, false);
            RectTransform rect = (RectTransform)content.transform;
            rect.anchorMin = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.pivot = new Vector2(0, 1);
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = contentSize;

            ScrollRect scrollRect = scroll.GetComponent<ScrollRect>();
            scrollRect.viewport = viewport;
            scrollRect.content = rect;
            scrollRect.horizontal = horizontal;
            scrollRect.vertical = vertical;
            scrollRect.movementType = ScrollRect.MovementType.Clamped;
            scrollRect.scrollSensitivity = 45;
            if (vertical) scrollRect.verticalScrollbar = CreateScrollbar(scroll.transform, true);
            if (horizontal) scrollRect.horizontalScrollbar = CreateScrollbar(scroll.transform, false);
            // Starts scrolled to the top-left, where the first column and first card sit.
            scrollRect.verticalNormalizedPosition = 1;
            scrollRect.horizontalNormalizedPosition = 0;
            return content.transform;
        }

        /// <summary>
        /// Builds a scrollbar 11 units thick inside the 16-unit strip ScrollableCanvas leaves, with
        /// a handle stretched over the track. ScrollRect resizes the handle to match the visible
        /// fraction, so the 0.25 size is only the starting value.
        /// </summary>
        private Scrollbar CreateScrollbar(Transform parent, bool vertical)
        {
            GameObject objectRoot = new GameObject(vertical ? "Vertical Scrollbar" : "Horizontal Scrollbar", typeof(RectTransform), typeof(Image), typeof(Scrollbar));
            objectRoot.transform.SetParent(parent, false);
            RectTransform root = (RectTransform)objectRoot.transform;
            if (vertical)
            {
                root.anchorMin = new Vector2(1, 0);
                root.anchorMax = new Vector2(1, 1);
                root.pivot = new Vector2(1, 0.5f);
                root.offsetMin = new Vector2(-13, 2);
                root.offsetMax = new Vector2(-2, -2);
            }
            else
            {
                root.anchorMin = new Vector2(0, 0);
                root.anchorMax = new Vector2(1, 0);
                root.pivot = new Vector2(0.5f, 0);
                root.offsetMin = new Vector2(2, 2);
                root.offsetMax = new Vector2(-2, 13);
            }
            objectRoot.GetComponent<Image>().color = new Color(0.08f, 0.11f, 0.08f, 0.95f);
            GameObject handleObject = new GameObject("Handle", typeof(RectTransform), typeof(Image));
            handleObject.transform.SetParent(objectRoot.transform, false);
            RectTransform handle = (RectTransform)handleObject.transform;
            handle.anchorMin = Vector2.zero; handle.anchorMax = Vector2.one; handle.offsetMin = handle.offsetMax = Vector2.zero;
            handleObject.GetComponent<Image>().color = new Color(0.58f, 0.49f, 0.27f, 0.9f);
            Scrollbar scrollbar = objectRoot.GetComponent<Scrollbar>();
            scrollbar.handleRect = handle;
            scrollbar.targetGraphic = handleObject.GetComponent<Image>();
            scrollbar.direction = vertical ? Scrollbar.Direction.BottomToTop : Scrollbar.Direction.LeftToRight;
            scrollbar.size = 0.25f;
            return scrollbar;
        }

        /// <summary>
        /// Adds a 2-unit gold outline on the panel itself and an inner frame inset 6 units. The
        /// inner frame is made the first sibling so it draws behind the panel's content, and it is
        /// not a raycast target so it never takes clicks meant for buttons.
        /// </summary>
        private void AddDoubleFrame(GameObject panel)
        {
            Outline outerOutline = panel.AddComponent<Outline>();
            outerOutline.effectColor = gold;
            outerOutline.effectDistance = new Vector2(2, -2);

            GameObject inner = new GameObject("Inner Gold Frame", typeof(RectTransform), typeof(Image), typeof(Outline));
            inner.transform.SetParent(panel.transform, false);
            inner.transform.SetAsFirstSibling();
            RectTransform innerRect = (RectTransform)inner.transform;
            innerRect.anchorMin = Vector2.zero;
            innerRect.anchorMax = Vector2.one;
            innerRect.offsetMin = new Vector2(6, 6);
            innerRect.offsetMax = new Vector2(-6, -6);
            inner.GetComponent<Image>().color = new Color(1, 1, 1, 0.004f);
            inner.GetComponent<Image>().raycastTarget = false;
            Outline innerOutline = inner.GetComponent<Outline>();
            innerOutline.effectColor = new Color(0.62f, 0.52f, 0.28f, 0.9f);
            innerOutline.effectDistance = new Vector2(1, -1);
        }

        /// <summary>
        /// Reuses an existing Outline when there is one, then sets the thin line color with a
        /// 1-unit offset.
        /// </summary>
        private void GoldOutline(GameObject go)
        {
            Outline outline = go.GetComponent<Outline>(); if (!outline) outline = go.AddComponent<Outline>();
            outline.effectColor = line;
            outline.effectDistance = new Vector2(1, -1);
        }
        /// <summary>
        /// Built on the first hold of C for the bound hero, then hidden, and refreshed by
        /// UpdateStats while C is held. profileValues is cleared first so the rows register against
        /// the new labels. ShowPreGameClassChoice destroys the panel, so the next hero gets a fresh
        /// one.
        /// </summary>
        private void BuildStats()
        {
            profileValues.Clear();
            statsPanel = Panel("RPG Character Profile", transform, new Vector2(-220, 40), new Vector2(1060, 640));
            statsPanel.GetComponent<Image>().color = new Color(0.018f, 0.025f, 0.045f, 0.98f);
            AddDoubleFrame(statsPanel);
            AddPanelHighlights(statsPanel);
            Text title = TopLabel("Profile Title", statsPanel.transform, 28, 17, 460, 42, TextAnchor.MiddleLeft, 27);
            title.text = "角色档案";
            title.color = gold;
            title.fontStyle = FontStyle.Bold;
            Text holdHint = TopLabel("Profile Hint", statsPanel.transform, 568, 19, 464, 38, TextAnchor.MiddleRight, 15);
            holdHint.text = "按住 C 查看 · 松开关闭";
            holdHint.color = new Color(0.64f, 0.71f, 0.81f);
            Divider(statsPanel.transform, 250, 1008, line);

            // The accent depends on the class and tints the class name, the portrait frame and the
            // combat header.
            Color accent = hero.Class == HeroClass.Swordsman ? new Color(0.35f, 0.65f, 1f) : hero.Class == HeroClass.Archer ? new Color(0.52f, 0.9f, 0.33f) : new Color(0.76f, 0.48f, 1f);
            GameObject identity = TopBox("Profile Identity", statsPanel.transform, 24, 78, 270, 534, new Color(0.025f, 0.045f, 0.075f, 0.98f), line);
            profileName = TopLabel("Profile Class", identity.transform, 18, 18, 234, 42, TextAnchor.MiddleCenter, 27);
            profileName.fontStyle = FontStyle.Bold;
            profileName.color = accent;
            profileIdentity = TopLabel("Profile Level", identity.transform, 14, 66, 242, 34, TextAnchor.MiddleCenter, 16);
            profileIdentity.color = new Color(0.85f, 0.88f, 0.94f);
            GameObject frame = TopBox("Profile Portrait Frame", identity.transform, 42, 112, 186, 184, new Color(0.009f, 0.017f, 0.029f, 1), accent);
            GameObject portrait = new GameObject("Profile Portrait", typeof(RectTransform), typeof(Image));
            portrait.transform.SetParent(frame.transform, false);
            RectTransform portraitRect = (RectTransform)portrait.transform;
            portraitRect.anchorMin = Vector2.zero;
            portraitRect.anchorMax = Vector2.one;
            portraitRect.offsetMin = new Vector2(12, 12);
            portraitRect.offsetMax = new Vector2(-12, -12);
            Image portraitImage = portrait.GetComponent<Image>();
            string idlePath = hero.Class == HeroClass.Swordsman ? "lpc_swordsman_walk" : hero.Class == HeroClass.Archer ? "lpc_archer_walk" : "lpc_mage_clean_walk";
            portraitImage.sprite = RuntimeVisuals.Sheet(idlePath, 8)[0];
            portraitImage.preserveAspect = true;
            portraitImage.raycastTarget = false;
            profileState = TopLabel("Profile State", identity.transform, 16, 305, 238, 26, TextAnchor.MiddleCenter, 15);
            CreateBar("Profile Health", identity.transform, new Vector2(0, -86), new Vector2(234, 26), new Color(0.72f, 0.17f, 0.19f), out profileHpFill, out profileHpText, 14);
            CreateBar("Profile Mana", identity.transform, new Vector2(0, -126), new Vector2(234, 26), new Color(0.18f, 0.43f, 0.87f), out profileMpFill, out profileMpText, 14);
            CreateBar("Profile Experience", identity.transform, new Vector2(0, -166), new Vector2(234, 20), new Color(0.77f, 0.57f, 0.19f), out profileXpFill, out profileXpText, 12);
            profileSkillPoints = TopLabel("Profile Skill Points", identity.transform, 16, 469, 238, 40, TextAnchor.MiddleCenter, 17);
            profileSkillPoints.color = gold;

            // Two 300-tall sections side by side. Seven rows at 53+index*33 end at 53+6*33+30 =
            // 281, inside the section.
            GameObject combat = ProfileSection("Combat Attributes", "战斗属性", 310, 78, 354, 300, accent);
            string[] combatNames = new[] { "攻击力", "攻击速度", "暴击率", "暴击伤害", "额外伤害", "技能伤害", "无视护甲" };
            for (int i = 0; i < combatNames.Length; i++) ProfileStatRow(combat.transform, combatNames[i], i);

            GameObject survival = ProfileSection("Survival Attributes", "生存属性", 682, 78, 354, 300, new Color(0.43f, 0.8f, 0.68f));
            string[] survivalNames = new[] { "护甲", "移动速度", "攻击距离", "吸血", "伤害减免", "生命恢复", "魔力恢复" };
            for (int i = 0; i < survivalNames.Length; i++) ProfileStatRow(survival.transform, survivalNames[i], i);

            // Full-width growth section under the two attribute sections, with three 216-wide
            // columns at x 14, 254 and 494.
            GameObject growth = ProfileSection("Growth Attributes", "成长属性", 310, 394, 726, 218, gold);
            ProfileGrowthHeading(growth.transform, "当前每级成长", 14);
            ProfileGrowthHeading(growth.transform, "其中永久加成", 254);
            ProfileGrowthHeading(growth.transform, "转生成长倍率", 494);
            profileGrowth = TopLabel("Growth Values", growth.transform, 14, 87, 216, 112, TextAnchor.UpperLeft, 18);
            profilePermanent = TopLabel("Permanent Values", growth.transform, 254, 87, 216, 112, TextAnchor.UpperLeft, 18);
            profileRebirth = TopLabel("Rebirth Values", growth.transform, 494, 87, 216, 112, TextAnchor.UpperLeft, 18);
            profileGrowth.color = new Color(0.7f, 1f, 0.77f);
            profilePermanent.color = new Color(0.7f, 0.84f, 1f);
            profileRebirth.color = gold;
            statsPanel.SetActive(false);
        }

        private GameObject ProfileSection(string name, string title, float x, float y, float width, float height, Color accent)
        {
            GameObject section = TopBox(name, statsPanel.transform, x, y, width, height, new Color(0.028f, 0.04f, 0.061f, 0.98f), line);
            Text header = TopLabel("Section Title", section.transform, 14, 10, width - 28, 34, TextAnchor.MiddleLeft, 20);
            header.text = title;
            header.fontStyle = FontStyle.Bold;
            header.color = accent;
            return section;
        }

        /// <summary>
        /// Rows sit at y = 53 + index*33 with alternating shades. The value label is stored under
        /// the row title, which UpdateStats must use verbatim.
        /// </summary>
        private void ProfileStatRow(Transform parent, string title, int index)
        {
            float y = 53 + index * 33;
            GameObject row = TopBox("Stat Row " + title, parent, 10, y, 334, 30, index % 2 == 0 ? new Color(0.055f, 0.075f, 0.105f, 0.85f) : new Color(0.025f, 0.04f, 0.06f, 0.5f), new Color(0, 0, 0, 0));
            Text label = TopLabel("Stat Label", row.transform, 10, 0, 210, 30, TextAnchor.MiddleLeft, 15);
            label.text = title;
            label.color = new Color(0.72f, 0.79f, 0.88f);
            label.resizeTextForBestFit = true;
            label.resizeTextMinSize = 12;
            label.resizeTextMaxSize = 15;
            Text value = TopLabel("Stat Value", row.transform, 224, 0, 100, 30, TextAnchor.MiddleRight, 17);
            value.fontStyle = FontStyle.Bold;
            value.color = new Color(0.95f, 0.95f, 0.9f);
            value.resizeTextForBestFit = true;
            value.resizeTextMinSize = 12;
            value.resizeTextMaxSize = 17;
            profileValues[title] = value;
        }

        private void ProfileGrowthHeading(Transform parent, string title, float x)
        {
            Text heading = TopLabel("Growth Heading", parent, x, 53, 216, 28, TextAnchor.MiddleLeft, 14);
            heading.text = title;
            heading.color = new Color(0.66f, 0.72f, 0.81f);
            heading.resizeTextForBestFit = true;
            heading.resizeTextMinSize = 12;
            heading.resizeTextMaxSize = 14;
        }

        /// <summary>
        /// The rebirth multiplier is power = 1 + 0.3 per rebirth. For example, with 2 rebirths
        /// power is 1.6, and permanent hp 20 shows life growth floor((100+20)*1.6) = 192. The level
        /// cap and both regeneration rates are fixed text here.
        /// </summary>
        private void UpdateStats()
        {
            var g = GameBootstrap.Instance;
            float power = 1 + g.Rebirths * 0.3f;
            profileName.text = GameData.HeroName(hero.Class);
            profileIdentity.text = "等级 " + hero.Level + " / " + 400 + "　转生 " + g.Rebirths;
            profileState.text = (hero.IsAlive ? "存活" : "已阵亡") + "　·　N" + g.Difficulty;
            profileState.color = hero.IsAlive ? new Color(0.49f, 0.92f, 0.65f) : new Color(1, 0.4f, 0.4f);
            profileSkillPoints.text = "可用技能点　" + hero.SkillPoints;
            SetBar(profileHpFill, profileHpText, hero.Hp, hero.MaxHp, "生命");
            SetBar(profileMpFill, profileMpText, hero.Mp, hero.MaxMp, "魔力");
            SetBar(profileXpFill, profileXpText, hero.Experience, hero.NeededExperience, "经验");
            profileValues["攻击力"].text = hero.Attack.ToString();
            profileValues["攻击速度"].text = hero.AttackRate.ToString("0.00") + "/s";
            profileValues["暴击率"].text = (hero.CritChance * 100f).ToString("0.0") + "%";
            profileValues["暴击伤害"].text = (hero.CritDamage * 100f).ToString("0") + "%";
            profileValues["额外伤害"].text = (hero.ExtraDamage * 100f).ToString("0.0") + "%";
            profileValues["技能伤害"].text = (hero.SkillDamageBonus * 100f).ToString("0.0") + "%";
            profileValues["无视护甲"].text = (hero.ArmorPenetration * 100f).ToString("0.0") + "%";
            profileValues["护甲"].text = hero.Defense.ToString();
            profileValues["移动速度"].text = hero.Speed.ToString();
            profileValues["攻击距离"].text = hero.AttackRange.ToString("0");
            profileValues["吸血"].text = (hero.LifeSteal * 100f).ToString("0.0") + "%";
            profileValues["伤害减免"].text = (hero.DamageReduction * 100f).ToString("0.0") + "%";
            profileValues["生命恢复"].text = "2%/s";
            profileValues["魔力恢复"].text = "2%/s";
            profileGrowth.text = "生命 +" + Mathf.FloorToInt((100 + g.Growth.hp) * power) + "\n攻击力 +" + Mathf.FloorToInt((10 + g.Growth.attack) * power) + "\n护甲 +" + Mathf.FloorToInt((3 + g.Growth.defense) * power);
            profilePermanent.text = "生命 +" + g.Growth.hp + "\n攻击力 +" + g.Growth.attack + "\n护甲 +" + g.Growth.defense;
            profileRebirth.text = "× " + power.ToString("0.0") + "\n\n转生 " + g.Rebirths;
        }

        /// <summary>
        /// Each call starts its own coroutine, so notices that arrive together overlap at the same
        /// position.
        /// </summary>
        public void ShowWaveNotice(string text)
        {
            StartCoroutine(WaveNotice(text));
        }

        private IEnumerator WaveNotice(string value)
        {
            Text label = Label("Wave Notice", transform, new Vector2(0, 190), new Vector2(700, 120), TextAnchor.MiddleCenter, 38);
            label.text = value;
            label.color = gold;
            // Real-time wait, so the notice clears on schedule even while time is paused.
            yield return new WaitForSecondsRealtime(2.6f);
            if (label) Destroy(label.gameObject);
        }

        /// <summary>
        /// Creates the label once when shown and destroys it when hidden. Repeated calls with the
        /// same value do nothing. Update fills in the countdown.
        /// </summary>
        public void ShowRespawn(bool show)
        {
            if (show && !respawn)
            {
                respawn = Label("Respawn", transform, Vector2.zero, new Vector2(520, 180), TextAnchor.MiddleCenter, 34);
                respawn.color = new Color(1, 0.45f, 0.4f);
            }
            else if (!show && respawn)
            {
                Destroy(respawn.gameObject);
                respawn = null;
            }
        }

        /// <summary>
        /// Pauses play and shows the end panel with a restart button wired to
        /// GameBootstrap.Instance.Restart. Once endPanel exists, Update stops handling B, V and C.
        /// </summary>
        public void ShowEnd(string text)
        {
            GameBootstrap.Instance.SetPaused(true);
            endPanel = Panel("End", transform, Vector2.zero, new Vector2(620, 360));
            Text end = Label("End Text", endPanel.transform, new Vector2(0, 60), new Vector2(560, 180), TextAnchor.MiddleCenter, 38);
            end.text = text;
            Button("重新开始", endPanel.transform, new Vector2(0, -95), new Vector2(200, 60), GameBootstrap.Instance.Restart, 17);
        }

        /// <summary>
        /// Skipped when no hero is bound, since the text spawns at the hero's position.
        /// </summary>
        public void FloatGold(int value)
        {
            if (!hero) return;
            StartCoroutine(FloatRoutine(hero.transform.position, "+" + value + "金币", gold, 210, 0.62f, 1.05f, false));
        }

        /// <summary>
        /// Critical hits get a prefix line, a gold color, a larger font and character size, a
        /// longer life, and the scale punch in FloatRoutine.
        /// </summary>
        public void FloatDamage(Vector2 world, int damage, bool critical)
        {
            StartCoroutine(FloatRoutine(world, critical ? "暴击！\n" + damage : damage.ToString(), critical ? new Color(1, 0.82f, 0.15f) : new Color(1, 0.94f, 0.86f), critical ? 290 : 230, critical ? 0.74f : 0.64f, critical ? 1.30f : 1.05f, critical));
        }

        public void FloatText(Vector2 world, string value, Color color)
        {
            StartCoroutine(FloatRoutine(world, value, color, 230, 0.66f, 1.15f, false));
        }

        /// <summary>
        /// Uses a world-space TextMesh so the text stays at a world point. A black copy offset 2.2
        /// units right and down, at sorting order 60 against 61, acts as a shadow. After a random
        /// ±9 x jitter and a 60 lift (72 for critical hits), it rises 30 or 38 units per unscaled
        /// second. Alpha is clamp01((1-progress)*1.45), so it stays opaque until progress ≈ 0.31
        /// and then fades; at progress 0.667 it is ≈ 0.48.
        /// </summary>
        private IEnumerator FloatRoutine(Vector2 p, string value, Color color, int fontSize, float characterSize, float life, bool critical)
        {
            font = Localization.CurrentFont;
            value = Localization.Translate(value);
            GameObject go = new GameObject(critical ? "Critical Floating Text" : "Floating Text");
            go.transform.position = p + new Vector2(UnityEngine.Random.Range(-9f, 9f), critical ? 72 : 60);
            GameObject shadowObject = new GameObject("Text Shadow");
            shadowObject.transform.SetParent(go.transform, false);
            shadowObject.transform.localPosition = new Vector3(2.2f, -2.2f, 0.01f);
            TextMesh shadow = shadowObject.AddComponent<TextMesh>();
            shadow.font = font;
            shadow.text = value;
            shadow.fontSize = fontSize;
            shadow.characterSize = characterSize;
            shadow.anchor = TextAnchor.MiddleCenter;
            shadow.alignment = TextAlignment.Center;
            shadow.fontStyle = FontStyle.Bold;
            shadow.color = new Color(0, 0, 0, 0.92f);
            MeshRenderer shadowRenderer = shadowObject.GetComponent<MeshRenderer>();
            // TextMesh draws with its renderer's material, so the font's material is assigned to
            // keep the glyphs rendering with that font.
            shadowRenderer.sharedMaterial = font.material;
            shadowRenderer.sortingOrder = 60;

            TextMesh tm = go.AddComponent<TextMesh>();
            tm.font = font;
            tm.text = value;
            tm.fontSize = fontSize;
            tm.characterSize = characterSize;
            tm.anchor = TextAnchor.MiddleCenter;
            tm.alignment = TextAlignment.Center;
            tm.fontStyle = FontStyle.Bold;
            tm.color = color;
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            mr.sharedMaterial = font.material;
            mr.sortingOrder = 61;
            float start = Time.unscaledTime;
            float end = start + life;
            while (go && Time.unscaledTime < end)
            {
                float progress = (Time.unscaledTime - start) / life;
                float alpha = Mathf.Clamp01((1 - progress) * 1.45f);
                // Critical text grows from 0.78 to 1.14 over the first 16% of its life, then eases
                // back to 1 over the rest.
                float punch = critical ? (progress < 0.16f ? Mathf.Lerp(0.78f, 1.14f, progress / 0.16f) : Mathf.Lerp(1.14f, 1, (progress - 0.16f) / 0.84f)) : 1;
                go.transform.localScale = Vector3.one * punch;
                go.transform.position += Vector3.up * (critical ? 38 : 30) * Time.unscaledDeltaTime;
                tm.color = new Color(color.r, color.g, color.b, alpha);
                shadow.color = new Color(0, 0, 0, 0.92f * alpha);
                yield return null;
            }
            // Removed once its life runs out, unless something destroyed it first.
            if (go) Destroy(go);
        }

        /// <summary>
        /// Builds a centered bar: a dark background with a 1-unit outline, a fill anchored to the
        /// left edge and inset 3 units, a glass highlight over the fill's upper 48%, and a value
        /// label covering the whole bar. SetBar later sets only the fill width.
        /// </summary>
        private void CreateBar(string name, Transform parent, Vector2 pos, Vector2 size, Color fillColor, out Image fill, out Text valueText, int fontSize)
        {
            var background = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Outline));
            background.transform.SetParent(parent, false);
            var rect = (RectTransform)background.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
            var bg = background.GetComponent<Image>();
            bg.color = new Color(0.018f, 0.025f, 0.02f, 0.98f);
            Outline outline = background.GetComponent<Outline>();
            outline.effectColor = new Color(0.68f, 0.55f, 0.25f);
            outline.effectDistance = new Vector2(1, -1);

            var fillObject = new GameObject("Fill", typeof(RectTransform), typeof(Image));
            fillObject.transform.SetParent(background.transform, false);
            var fillRect = (RectTransform)fillObject.transform;
            fillRect.anchorMin = fillRect.anchorMax = new Vector2(0, 0.5f);
            fillRect.pivot = new Vector2(0, 0.5f);
            fillRect.anchoredPosition = new Vector2(3, 0);
            fillRect.sizeDelta = new Vector2(size.x - 6, size.y - 6);
            fill = fillObject.GetComponent<Image>();
            fill.color = fillColor;
            fill.type = Image.Type.Simple;
            fill.raycastTarget = false;

            var highlight = new GameObject("Glass Highlight", typeof(RectTransform), typeof(Image));
            highlight.transform.SetParent(fillObject.transform, false);
            var highlightRect = (RectTransform)highlight.transform;
            highlightRect.anchorMin = new Vector2(0, 0.52f);
            highlightRect.anchorMax = Vector2.one;
            highlightRect.offsetMin = highlightRect.offsetMax = Vector2.zero;
            highlight.GetComponent<Image>().color = new Color(1, 1, 1, 0.14f);
            highlight.GetComponent<Image>().raycastTarget = false;

            valueText = Label("Value", background.transform, Vector2.zero, size, TextAnchor.MiddleCenter, fontSize);
            valueText.color = Color.white;
        }

        /// <summary>
        /// The ratio is clamped to 0..1, and a maximum of 0 shows an empty bar. The width is
        /// (parent width − 6) × ratio; for example, a 300-wide bar at 450/600 gets 294×0.75 =
        /// 220.5. The label keeps the raw values, so overflow still shows in the text.
        /// </summary>
        private void SetBar(Image fill, Text text, int value, int maximum, string title)
        {
            float ratio = maximum > 0 ? Mathf.Clamp01((float)value / maximum) : 0;
            if (fill)
            {
                RectTransform rect = (RectTransform)fill.transform;
                RectTransform parent = (RectTransform)fill.transform.parent;
                rect.sizeDelta = new Vector2(Mathf.Max(0, (parent.rect.width - 6) * ratio), Mathf.Max(0, parent.rect.height - 6));
            }
            if (text) text.text = title + "　" + value + " / " + maximum;
        }

        /// <summary>
        /// Four outline colors per class, in slot order. Classes other than Swordsman and Archer
        /// use the last set.
        /// </summary>
        private Color[] SkillColors()
        {
            if (hero.Class == HeroClass.Swordsman) return new[] { new Color(0.25f, 1, 0.45f), new Color(1, 0.62f, 0.12f), new Color(1, 0.25f, 0.18f), new Color(0.28f, 0.65f, 1) };
            if (hero.Class == HeroClass.Archer) return new[] { new Color(0.55f, 1, 0.15f), new Color(0.65f, 0.28f, 1), new Color(1, 0.72f, 0.12f), new Color(0.3f, 1, 0.42f) };
            return new[] { new Color(1, 0.28f, 0.05f), new Color(0.65f, 0.2f, 1), new Color(0.25f, 0.85f, 1), new Color(1, 0.16f, 0.05f) };
        }

        /// <summary>
        /// Maximum cooldown per slot, used only to scale the overlay. The Swordsman's slot 2 is 0,
        /// which UpdateSkills treats as no overlay.
        /// </summary>
        private float SkillCooldown(int index)
        {
            if (hero.Class == HeroClass.Swordsman) return new[] { 10f, 20f, 0f, 30f }[index];
            if (hero.Class == HeroClass.Archer) return new[] { 10f, 15f, 20f, 30f }[index];
            return new[] { 10f, 15f, 20f, 30f }[index];
        }

        /// <summary>
        /// Adds a translucent gold strip 5 units tall just under the top border and a dark strip 6
        /// units tall just above the bottom. Both become first siblings, so they draw behind the
        /// panel's content, and neither takes clicks.
        /// </summary>
        private void AddPanelHighlights(GameObject panel)
        {
            var top = new GameObject("Top Metal Edge", typeof(RectTransform), typeof(Image));
            top.transform.SetParent(panel.transform, false);
            top.transform.SetAsFirstSibling();
            RectTransform topRect = (RectTransform)top.transform;
            topRect.anchorMin = new Vector2(0, 1);
            topRect.anchorMax = Vector2.one;
            topRect.pivot = new Vector2(0.5f, 1);
            topRect.offsetMin = new Vector2(4, -8);
            topRect.offsetMax = new Vector2(-4, -3);
            top.GetComponent<Image>().color = new Color(1, 0.82f, 0.38f, 0.22f);
            top.GetComponent<Image>().raycastTarget = false;

            var bottom = new GameObject("Bottom Shadow", typeof(RectTransform), typeof(Image));
            bottom.transform.SetParent(panel.transform, false);
            bottom.transform.SetAsFirstSibling();
            RectTransform bottomRect = (RectTransform)bottom.transform;
            bottomRect.anchorMin = Vector2.zero;
            bottomRect.anchorMax = new Vector2(1, 0);
            bottomRect.pivot = new Vector2(0.5f, 0);
            bottomRect.offsetMin = new Vector2(4, 3);
            bottomRect.offsetMax = new Vector2(-4, 9);
            bottom.GetComponent<Image>().color = new Color(0, 0, 0, 0.55f);
            bottom.GetComponent<Image>().raycastTarget = false;
        }

        /// <summary>
        /// Centered rect in the default panel color. Its image is a raycast target, so the panel
        /// swallows clicks that would otherwise reach UI underneath.
        /// </summary>
        private GameObject Panel(string name, Transform parent, Vector2 pos, Vector2 size)
        {
            var obj = new GameObject(name, typeof(RectTransform), typeof(Image));
            obj.transform.SetParent(parent, false);
            var rect = (RectTransform)obj.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
            var image = obj.GetComponent<Image>();
            image.color = panelColor;
            image.raycastTarget = true;
            return obj;
        }

        /// <summary>
        /// Every label gets LocalizedUIText, and callers disable it for fixed text. The optional
        /// anchor sets both anchorMin and anchorMax. Labels are not raycast targets, so they never
        /// block the buttons they sit on.
        /// </summary>
        private Text Label(string name, Transform parent, Vector2 pos, Vector2 size, TextAnchor anchor, int fontSize, Vector2? anchorMin = null, Vector2? pivot = null)
        {
            var obj = new GameObject(name, typeof(RectTransform), typeof(Text), typeof(LocalizedUIText));
            obj.transform.SetParent(parent, false);
            var rect = (RectTransform)obj.transform;
            Vector2 value = anchorMin ?? new Vector2(0.5f, 0.5f);
            rect.anchorMax = rect.anchorMin = value;
            rect.pivot = pivot ?? new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
            var text = obj.GetComponent<Text>();
            text.font = Localization.CurrentFont;
            text.fontSize = fontSize;
            text.alignment = anchor;
            text.color = Color.white;
            text.raycastTarget = false;
            return text;
        }

        /// <summary>
        /// The label is a child the same size as the button. Callers reach it with
        /// GetComponentInChildren&lt;Text&gt; to change its font or box.
        /// </summary>
        private Button Button(string text, Transform parent, Vector2 pos, Vector2 size, UnityAction click, int fontSize = 17)
        {
            var obj = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            obj.transform.SetParent(parent, false);
            var rect = (RectTransform)obj.transform;
            rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
            obj.GetComponent<Image>().color = new Color(0.11f, 0.22f, 0.14f, 0.98f);
            var button = obj.GetComponent<Button>();
            button.onClick.AddListener(click);
            var colors = button.colors; colors.highlightedColor = new Color(0.25f, 0.42f, 0.25f); button.colors = colors;
            Text label = Label("Text", obj.transform, Vector2.zero, size, TextAnchor.MiddleCenter, fontSize);
            label.text = text;
            return button;
        }

        /// <summary>
        /// Centered horizontal rule 2 units tall at height y. It is not a raycast target.
        /// </summary>
        private void Divider(Transform parent, float y, float width, Color color)
        {
            var divider = new GameObject("Divider", typeof(RectTransform), typeof(Image));
            divider.transform.SetParent(parent, false);
            var rect = (RectTransform)divider.transform;
            rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = new Vector2(0, y);
            rect.sizeDelta = new Vector2(width, 2);
            var image = divider.GetComponent<Image>();
            image.color = color;
            image.raycastTarget = false;
        }

        /// <summary>
        /// The normal tint is white, so the Image color shows unchanged. Highlight and press tint
        /// 28% and 48% toward the accent, because the button tint multiplies the graphic's color.
        /// Selected matches highlighted, so a clicked card stays lit.
        /// </summary>
        private void DifficultyButton(int level, string title, string details, string reward, Color accent, Transform parent, Vector2 pos, Action<int> selected, bool recommended)
        {
            Button panel = Button("", parent, pos, new Vector2(350, 400), () => selected(level), 17);
            panel.GetComponent<Image>().color = Color.Lerp(new Color(0.018f, 0.04f, 0.027f, 0.99f), accent, 0.08f);
            var colors = panel.colors; colors.normalColor = Color.white; colors.highlightedColor = Color.Lerp(Color.white, accent, 0.28f); colors.pressedColor = Color.Lerp(Color.white, accent, 0.48f); colors.selectedColor = colors.highlightedColor; panel.colors = colors;
            Outline frame = panel.GetComponent<Outline>(); if (!frame) frame = panel.gameObject.AddComponent<Outline>();
            frame.effectColor = new Color(accent.r, accent.g, accent.b, 0.95f);
            frame.effectDistance = new Vector2(2, -2);
            // Accent strip along the top edge: sizeDelta -8 insets it 4 units on each side, and it
            // is 8 tall, sitting 4 units below the edge.
            GameObject top = new GameObject("Difficulty Accent", typeof(RectTransform), typeof(Image));
            top.transform.SetParent(panel.transform, false);
            RectTransform topRect = (RectTransform)top.transform;
            topRect.anchorMin = new Vector2(0, 1);
            topRect.anchorMax = Vector2.one;
            topRect.pivot = new Vector2(0.5f, 1);
            topRect.anchoredPosition = new Vector2(0, -4);
            topRect.sizeDelta = new Vector2(-8, 8);
            top.GetComponent<Image>().color = accent;
            top.GetComponent<Image>().raycastTarget = false;
            Text number = Label("Tier", panel.transform, new Vector2(0, 145), new Vector2(190, 62), TextAnchor.MiddleCenter, 42);
            number.text = "N" + level;
            number.color = accent;
            number.fontStyle = FontStyle.Bold;
            Text heading = Label("Name", panel.transform, new Vector2(0, 101), new Vector2(310, 35), TextAnchor.MiddleCenter, 22);
            heading.text = title;
            heading.color = Color.white;
            if (recommended)
            {
                Text badge = Label("Recommended", panel.transform, new Vector2(119, 168), new Vector2(86, 26), TextAnchor.MiddleCenter, 12);
                badge.text = "推荐";
                badge.color = new Color(0.6f, 1, 0.68f);
            }
            Divider(panel.transform, 75, 296, new Color(accent.r, accent.g, accent.b, 0.48f));
            Text body = Label("Details", panel.transform, new Vector2(0, 5), new Vector2(300, 132), TextAnchor.MiddleCenter, 16);
            body.text = details;
            body.color = new Color(0.9f, 0.91f, 0.86f);
            GameObject rewardBox = Panel("Reward", panel.transform, new Vector2(0, -103), new Vector2(300, 68));
            rewardBox.GetComponent<Image>().color = new Color(accent.r * 0.09f, accent.g * 0.09f, accent.b * 0.09f, 0.96f);
            Text rewardText = Label("Reward Text", rewardBox.transform, Vector2.zero, new Vector2(282, 58), TextAnchor.MiddleCenter, 14);
            rewardText.text = reward;
            rewardText.color = Color.Lerp(Color.white, accent, 0.42f);
            Text action = Label("Choose", panel.transform, new Vector2(0, -170), new Vector2(280, 34), TextAnchor.MiddleCenter, 15);
            action.text = "点击选择 N" + level;
            action.color = accent;
            action.fontStyle = FontStyle.Bold;
        }

        /// <summary>
        /// Same card pattern as DifficultyButton, with the class's portrait, base stats from
        /// GameData.Hero and its four skill names. The range line shows 100 for Swordsman and 300
        /// for the other classes.
        /// </summary>
        private Button ClassButton(HeroClass heroClass, string description, Transform parent, Vector2 pos, UnityAction click)
        {
            Color accent = heroClass == HeroClass.Swordsman ? new Color(0.28f, 0.62f, 1) : heroClass == HeroClass.Archer ? new Color(0.48f, 1, 0.24f) : new Color(0.72f, 0.30f, 1);
            Button panel = Button("", parent, pos, new Vector2(350, 520), click, 17);
            panel.GetComponent<Image>().color = Color.Lerp(new Color(0.018f, 0.04f, 0.028f, 0.99f), accent, 0.07f);
            var colors = panel.colors; colors.normalColor = Color.white; colors.highlightedColor = Color.Lerp(Color.white, accent, 0.24f); colors.pressedColor = Color.Lerp(Color.white, accent, 0.42f); colors.selectedColor = colors.highlightedColor; panel.colors = colors;
            Outline border = panel.GetComponent<Outline>(); if (!border) border = panel.gameObject.AddComponent<Outline>();
            border.effectColor = new Color(accent.r, accent.g, accent.b, 0.92f);
            border.effectDistance = new Vector2(2, -2);
            GameObject top = new GameObject("Class Accent", typeof(RectTransform), typeof(Image));
            top.transform.SetParent(panel.transform, false);
            RectTransform topRect = (RectTransform)top.transform;
            topRect.anchorMin = new Vector2(0, 1);
            topRect.anchorMax = Vector2.one;
            topRect.pivot = new Vector2(0.5f, 1);
            topRect.anchoredPosition = new Vector2(0, -4);
            topRect.sizeDelta = new Vector2(-8, 8);
            top.GetComponent<Image>().color = accent;
            top.GetComponent<Image>().raycastTarget = false;
            Text title = Label("Class Name", panel.transform, new Vector2(0, 216), new Vector2(310, 40), TextAnchor.MiddleCenter, 28);
            title.text = GameData.HeroName(heroClass);
            title.color = accent;
            title.fontStyle = FontStyle.Bold;
            Text subtitle = Label("Role", panel.transform, new Vector2(0, 181), new Vector2(310, 27), TextAnchor.MiddleCenter, 15);
            subtitle.text = description;
            subtitle.color = new Color(0.88f, 0.9f, 0.84f);
            GameObject frame = Panel("Portrait Frame", panel.transform, new Vector2(0, 81), new Vector2(158, 158));
            frame.GetComponent<Image>().color = new Color(0.010f, 0.025f, 0.018f, 0.98f);
            Outline portraitFrame = frame.AddComponent<Outline>();
            portraitFrame.effectColor = accent;
            portraitFrame.effectDistance = new Vector2(2, -2);
            string idlePath = heroClass == HeroClass.Swordsman ? "lpc_swordsman_walk" : heroClass == HeroClass.Archer ? "lpc_archer_walk" : "lpc_mage_clean_walk";
            GameObject portrait = new GameObject("Portrait", typeof(RectTransform), typeof(Image));
            portrait.transform.SetParent(frame.transform, false);
            RectTransform portraitRect = (RectTransform)portrait.transform;
            portraitRect.anchorMin = Vector2.zero;
            portraitRect.anchorMax = Vector2.one;
            portraitRect.offsetMin = new Vector2(8, 8);
            portraitRect.offsetMax = new Vector2(-8, -8);
            Image portraitImage = portrait.GetComponent<Image>();
            portraitImage.sprite = RuntimeVisuals.Sheet(idlePath, 8)[0];
            portraitImage.preserveAspect = true;
            portraitImage.raycastTarget = false;

            HeroStats s = GameData.Hero(heroClass);
            int range = heroClass == HeroClass.Swordsman ? 100 : 300;
            Text stats = Label("Base Stats", panel.transform, new Vector2(0, -54), new Vector2(300, 106), TextAnchor.MiddleLeft, 15);
            stats.text = "生命  " + s.maxHp + "　　魔力  " + s.maxMp + "\n攻击  " + s.attack + "　　防御  " + s.defense + "\n攻速  " + s.attackRate.ToString("0.0") + "/秒　　移速  " + s.speed + "\n普通攻击距离  " + range;
            stats.color = new Color(0.90f, 0.92f, 0.87f);
            string[] skills = GameData.Skills(heroClass);
            Text list = Label("Skills", panel.transform, new Vector2(0, -157), new Vector2(306, 76), TextAnchor.MiddleCenter, 13);
            list.text = "技能\n" + skills[0] + " · " + skills[1] + "\n" + skills[2] + " · " + skills[3];
            list.color = Color.Lerp(Color.white, accent, 0.32f);
            Text action = Label("Choose", panel.transform, new Vector2(0, -225), new Vector2(290, 34), TextAnchor.MiddleCenter, 15);
            action.text = "点击选择" + GameData.HeroName(heroClass);
            action.color = accent;
            action.fontStyle = FontStyle.Bold;
            return panel;
        }

        private Transform ScrollContent(Transform parent, Vector2 pos, Vector2 size)
        {
            var scroll = new GameObject("Scroll", typeof(RectTransform), typeof(Image), typeof(ScrollRect));
            scroll.transform.SetParent(parent, false);
            var outer = (RectTransform)scroll.transform;
            outer.anchorMax = outer.anchorMin = new Vector2(0.5f, 0.5f);
            outer.anchoredPosition = pos;
            outer.sizeDelta = size;
            scroll.GetComponent<Image>().color = new Color(0, 0, 0, 0.25f);

            var viewport = new GameObject("Viewport", typeof(RectTransform), typeof(Image), typeof(Mask));
            viewport.transform.SetParent(scroll.transform, false);
            var viewportRect = (RectTransform)viewport.transform;
            viewportRect.anchorMin = Vector2.zero;
            viewportRect.anchorMax = Vector2.one;
            viewportRect.offsetMin = viewportRect.offsetMax = Vector2.zero;
            viewport.GetComponent<Image>().color = new Color(1, 1, 1, 0.02f);
            viewport.GetComponent<Mask>().showMaskGraphic = false;

            var content = new GameObject("Content", typeof(RectTransform), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            content.transform.SetParent(viewport.transform, false);
            var contentRect = (RectTransform)content.transform;
            contentRect.anchorMin = new Vector2(0, 1);
            contentRect.anchorMax = new Vector2(1, 1);
            contentRect.pivot = new Vector2(0.5f, 1);
            contentRect.anchoredPosition = Vector2.zero;
            contentRect.sizeDelta = new Vector2(0, size.y);
            var layout = content.GetComponent<VerticalLayoutGroup>();
            layout.spacing = 7;
            layout.padding = new RectOffset(12, 12, 12, 12);
            layout.childAlignment = TextAnchor.UpperCenter;
            layout.childControlHeight = false;
            layout.childControlWidth = false;
            content.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            var scrollRect = scroll.GetComponent<ScrollRect>();
            scrollRect.viewport = viewportRect;
            scrollRect.content = contentRect;
            scrollRect.horizontal = false;
            scrollRect.movementType = ScrollRect.MovementType.Clamped;
            return content.transform;
        }

        /// <summary>
        /// Walks children from last to first and deactivates each before Destroy. Destroy is
        /// deferred to the end of the frame, so this keeps old cards from showing or taking clicks
        /// while the rebuild adds new ones on the same frame.
        /// </summary>
        private void Clear(Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                var child = parent.GetChild(i).gameObject;
                child.SetActive(false);
                Destroy(child);
            }
        }
    }
}
