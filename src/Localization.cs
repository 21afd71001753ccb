/*
 * Translates interface text written in Simplified Chinese into the player's chosen language, and
 * picks an OS font for that language. The Simplified Chinese source strings act as lookup keys.
 * Traditional Chinese output comes from a per-character substitution map plus two word fixes.
 * Japanese, Korean and English output comes from a table of four-language entries, applied as
 * substring replacements with the longest key first. The chosen language, the length-sorted entry
 * list and a change counter are static state that EnsureLoaded fills on first use; the choice is
 * stored in PlayerPrefs, and fonts are created once per language and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DefenseMap {
/// <summary>
/// Every member is static, so the whole process shares one language setting, and any change through
/// SetLanguage applies to all later Translate and font calls at once.
/// </summary>
public static class Localization {
    /// <summary>
    /// Characters here pair by index with traditionalCharacters: the character at position i
    /// converts to the character at position i there. The two strings must be edited together in
    /// the same order. A character missing from here passes through ToTraditional unchanged.
    /// </summary>
    const string simplifiedCharacters = "与业个习书买产伤体兑关内决冻准减击剑动励单卫发变叠喷围坚处备复奖学宽对将尔层属币师开弹强当径态戏战扩护择换敌数无时晕暂术机杀来标树残毁渊满灾点烧状电着础确离简红级线练终经续绿缓职胶荐荣获蓝袭装视触誉设语贝质购赋踪转达进远连选链锁锅镯长闪闭间阵阶随难韧项须领颗额验龙余后并范档";
    /// <summary>
    /// This string must be at least as long as simplifiedCharacters. Otherwise BuildTraditionalMap
    /// indexes past its end while the static fields are initialised, and the class fails to
    /// initialise on first access.
    /// </summary>
    const string traditionalCharacters = "與業個習書買產傷體兌關內決凍準減擊劍動勵單衛發變疊噴圍堅處備復獎學寬對將爾層屬幣師開彈強當徑態戲戰擴護擇換敵數無時暈暫術機殺來標樹殘毀淵滿災點燒狀電著礎確離簡紅級線練終經續綠緩職膠薦榮獲藍襲裝視觸譽設語貝質購賦蹤轉達進遠連選鏈鎖鍋鐲長閃閉間陣階隨難韌項須領顆額驗龍餘後並範檔";
    /// <summary>
    /// Built once by the static initializer. It reads only the two const strings, so its position
    /// among the other static field initializers does not affect it.
    /// </summary>
    static readonly Dictionary<char, char> traditionalMap = BuildTraditionalMap();

    /// <summary>
    /// Builds the simplified-to-traditional character lookup used by ToTraditional. It first pairs
    /// the two const strings position by position, then adds a few extra pairs. Those extra pairs
    /// are assigned after the loop, so they override any pairing the strings give for the same
    /// character.
    /// </summary>
    static Dictionary<char, char> BuildTraditionalMap() {
        Dictionary<char, char> map = new Dictionary<char, char>();
        // The indexer assigns rather than calling Add, so a character listed twice keeps its last
        // pairing instead of throwing during initialisation.
        for (int i = 0; i < simplifiedCharacters.Length; i++) map[simplifiedCharacters[i]] = traditionalCharacters[i];
        // 典型游戏词中的习用繁体形式。
        map['实'] = '實'; map['够'] = '夠'; map['顶'] = '頂';
        return map;
    }
    /// <summary>
    /// The five languages offered for selection. EnsureLoaded clamps a stored language into 0–4, so
    /// a language whose enum value is above 4 would be read back as 4 on the next load.
    /// </summary>
    public static readonly GameLanguage[] AvailableLanguages = new[] { GameLanguage.Chinese, GameLanguage.TraditionalChinese, GameLanguage.Japanese, GameLanguage.Korean, GameLanguage.English };
    /// <summary>
    /// Converts by swapping each character that has an entry in traditionalMap and leaving
    /// everything else as it is, such as digits, punctuation, Latin letters and unmapped Chinese.
    /// The entries table is never consulted for Traditional Chinese.
    /// </summary>
    static string ToTraditional(string source) {
        char[] chars = source.ToCharArray();
        // The map is character to character, so the converted array has the same length as the
        // source and only the two Replace calls below can change the length.
        for (int i = 0; i < chars.Length; i++) if (traditionalMap.TryGetValue(chars[i], out char converted)) chars[i] = converted;
        // These calls run after the character swap, so their search strings must be written in the
        // already-converted form. 游 and 斗 have no map entry, so "游戏" first becomes "游戲" and "战斗"
        // becomes "戰斗". These calls then turn them into "遊戲" and "戰鬥".
        return new string(chars).Replace("游戲", "遊戲").Replace("戰斗", "戰鬥");
    }
    /// <summary>
    /// One row of the translation table. zh is both the key searched for in source text and the
    /// Simplified Chinese wording itself. ja, ko and en are what replace it.
    /// </summary>
    struct Entry {
        public string zh, ja, ko, en;
        public Entry(string source, string japanese, string korean, string english) { zh = source; ja = japanese; ko = korean; en = english; }
        /// <summary>
        /// Any language without its own field, including both Chinese variants, falls back to zh.
        /// Translate returns before reaching Get for the two Chinese variants, so only Japanese,
        /// Korean and English actually read through here.
        /// </summary>
        public string Get(GameLanguage language) { switch (language) { case GameLanguage.English: return en; case GameLanguage.Korean: return ko; case GameLanguage.Japanese: return ja; default: return zh; } }
    }
    /// <summary>
    /// Shorthand constructor that keeps the table rows short. Arguments go in the order zh, ja, ko,
    /// en. Swapping two of them puts text under the wrong language without any error.
    /// </summary>
    static Entry E(string zh, string ja, string ko, string en) { return new Entry(zh, ja, ko, en); }
    /// <summary>
    /// Keys match as plain substrings anywhere in a source string, so composite text is translated
    /// piece by piece. Some translations carry spaces or are empty so the joined pieces read
    /// correctly. For example, "新手" gives "Beginner " and "武器" gives "Weapon", so "新手武器" becomes
    /// "Beginner Weapon". Likewise "第 3 波" becomes "Wave 3" in English and "第3 ウェーブ" in Japanese.
    /// Row order matters only between keys of equal length, because the sort in EnsureLoaded is
    /// stable.
    /// </summary>
    static readonly Entry[] entries = new[] {
        // 静态 UI
        E("先去练功房提升实力", "まず訓練場で強くなろう", "먼저 훈련장에서 강해지세요", "Train to grow stronger"), E("购买装备，强化战力", "装備を購入・強化しよう", "장비 구매 및 강화", "Buy and enhance equipment"), E("学习技能与技能点", "スキルとスキルポイント", "스킬과 스킬 포인트", "Learn skills"), E("及时返回，守住基地", "戻って本拠地を守ろう", "귀환하여 기지를 지키세요", "Return to defend the base"), E("挑战龙副本，进阶装备", "竜に挑み、装備を昇格", "용 도전 및 장비 승급", "Dragons and gear advancement"), E("获得转生之书，再次成长", "転生の書で再び成長", "환생의 책으로 다시 성장", "Rebirth and run growth"), E("荣誉兑换与天赋搭配", "名誉交換と才能の組合せ", "명예 교환 및 특성 조합", "Honor and talents"), E("击败最终首领，获得永久成长", "最終ボスを倒して永久成長", "최종 보스 격파와 영구 성장", "Final boss and permanent growth"),
        E("先从基地下方的初级练功房开始。\nWASD移动，走近传送门自动进入。\n击杀练功怪获得经验和金币；按H返回基地。\n注意：练功时波次倒计时仍在继续！", "本拠地の下にある初級訓練場から始めましょう。\nWASDで移動し、ゲートに近づくと自動入場。\n敵を倒して経験値とゴールドを獲得。Hで帰還。\n訓練中もウェーブのカウントダウンは進みます！", "기지 아래의 초급 훈련장부터 시작하세요.\nWASD로 이동하고 포털에 가까이 가면 자동 입장.\n적을 처치해 경험치와 골드를 얻고 H로 귀환.\n훈련 중에도 웨이브 카운트다운은 계속됩니다!", "Start with Beginner Training below the base. Move with WASD and approach a portal to enter automatically. Earn XP and gold by defeating training enemies. Press H to return. Warning: the wave countdown continues during training!"),
        E("按 B 打开商店，游戏会暂停。先购买新手武器、防具，再用金币强化装备。强化上限为 +10，达到 +10 后可进阶；金币不足时先继续练功或清理波次怪。", "Bでショップを開くとゲームが一時停止します。まず初心者の武器・防具を購入し、ゴールドで強化しましょう。強化上限は+10。+10で昇格できます。資金が足りなければ訓練やウェーブの敵で稼ぎましょう。", "B로 상점을 열면 게임이 일시 정지됩니다. 초보 무기와 방어구를 구매한 뒤 골드로 강화하세요. 최대 강화는 +10이며 +10에서 승급할 수 있습니다. 골드가 부족하면 훈련하거나 웨이브 적을 처치하세요.", "Press B to open the shop and pause the game. Buy beginner weapons and armor, then enhance them with gold. Enhancement caps at +10; reaching +10 unlocks advancement. Earn more gold through training or wave battles."),
        E("点击下方技能图标消耗技能点学习，按 1～4 释放技能，鼠标指定位置或方向。每升 20 级获得 1 个技能点。第 4 技能最低 50 级，每 50 级可升级一次；第 3 技能最多 1 级。", "下のスキルアイコンをクリックし、ポイントを使って習得。1～4で発動し、マウスで位置や方向を指定します。20レベル毎に1ポイント獲得。第4スキルはLv.50から、50レベル毎に強化可能。第3スキルは最大Lv.1です。", "아래 스킬 아이콘을 클릭해 포인트로 배우고 1~4로 사용하세요. 마우스로 위치나 방향을 지정합니다. 20레벨마다 1포인트를 얻습니다. 4번 스킬은 50레벨부터 배우며 50레벨마다 강화 가능하고 3번 스킬은 최대 1레벨입니다.", "Click a skill icon below to spend a skill point. Press 1–4 to cast and aim with the mouse. Gain 1 skill point every 20 levels. Skill 4 requires level 50 and can improve every 50 levels. Skill 3 has a maximum level of 1."),
        E("随时关注顶部的下一波倒计时、剩余怪物和基地血条。敌人来袭时按 H 回基地防守，普通攻击会自动锁敌。基地每秒恢复 1% 生命，也可在商店升级基地；升级带来的成长仅限本局。", "上部の次ウェーブまでの時間、残りの敵、本拠地HPを確認しましょう。敵が来たらHで戻って防衛。通常攻撃は自動照準です。本拠地は毎秒HPを1%回復し、ショップで強化できます。強化による成長は今回のゲームのみ有効です。", "상단의 다음 웨이브 시간, 남은 적과 기지 체력을 확인하세요. 적이 오면 H로 귀환해 방어하세요. 기본 공격은 자동 조준입니다. 기지는 매초 체력 1%를 회복하며 상점에서 강화할 수 있습니다. 기지 강화의 성장은 이번 게임에만 적용됩니다.", "Watch the wave timer, remaining enemies and base HP at the top. Press H to return when enemies arrive. Basic attacks auto-target. The base regenerates 1% HP per second and can be upgraded in the shop; its growth bonuses apply only to this run."),
        E("实力足够后挑战火龙、水龙副本，分别获得火龙心、水龙心。新手装备 +10 用火龙心进阶下级；下级装备 +10 用水龙心进阶中级。进阶还需要金币，中级装备可以附魔。", "強くなったら火竜・水竜に挑み、それぞれの心を獲得しましょう。初心者装備+10は火竜の心で下級へ、下級装備+10は水竜の心で中級へ昇格できます。昇格にはゴールドも必要です。中級装備はエンチャント可能です。", "충분히 강해지면 화룡과 수룡 던전에서 각 용의 심장을 얻으세요. 초보 장비 +10은 화룡의 심장으로 하급, 하급 장비 +10은 수룡의 심장으로 중급 승급이 가능합니다. 승급에는 골드도 필요하며 중급 장비는 마법 부여가 가능합니다.", "Once strong enough, defeat Fire and Water Dragons for their hearts. Beginner gear at +10 advances to Lower with a Fire Heart. Lower gear at +10 advances to Middle with a Water Heart. Advancement also costs gold. Middle gear can be enchanted."),
        E("挑战木龙获得转生之书。达到 100 级后按 R 转生，回到 1 级并重置技能与等级成长，本局每次转生让升级成长提升 30%。转生不会增加存档中的永久成长。", "木竜を倒すと転生の書を獲得。Lv.100でRを押すと転生し、Lv.1に戻ってスキルとレベル成長がリセットされます。今回のゲームでは転生毎にレベル成長が30%増加。セーブの永久成長は増えません。", "목룡을 처치해 환생의 책을 얻으세요. 100레벨에서 R을 누르면 1레벨로 돌아가며 스킬과 레벨 성장이 초기화됩니다. 이번 게임에서 환생할 때마다 레벨 성장률이 30% 증가합니다. 저장된 영구 성장은 증가하지 않습니다.", "Defeat the Wood Dragon for a Rebirth Book. At level 100, press R to return to level 1 and reset skills and level growth. Each rebirth boosts level-up growth by 30% for this run only. It does not increase saved permanent growth."),
        E("每击杀一只怪物获得 1 点荣誉，可在 B 商店兑换荣誉技能或龙心。荣誉技能只能选一个。按 V 查看天赋树，按住 C 查看完整角色属性；根据职业搭配攻击、生存与异常状态天赋。", "敵1体を倒す毎に名誉1ポイント獲得。Bのショップで名誉スキルや竜の心と交換できます。名誉スキルは1つだけ選択可能。Vで才能ツリー、C長押しで全能力を確認し、クラスに合う攻撃・生存・状態異常の才能を選びましょう。", "적 한 마리당 명예 1점을 얻으며 B 상점에서 명예 스킬이나 용의 심장으로 교환할 수 있습니다. 명예 스킬은 하나만 선택 가능합니다. V로 특성 트리를 보고 C를 누르고 있으면 전체 능력치가 표시됩니다. 직업에 맞는 공격, 생존, 상태 이상 특성을 조합하세요.", "Each enemy defeated grants 1 Honor. Exchange it for an honor skill or dragon hearts in the B shop. Choose only one honor skill. Press V for talents and hold C for full character stats. Match attack, survival and status-effect talents to your class."),
        E("清完第 10 波后，最终首领深渊领主出现，击败它即可通关。通关永久增加升级成长，并奖励天赋点：N1 +50、N2 +100、N3 +200。奖励自动保存在本地，下次开局仍然生效。", "第10ウェーブを全滅させると最終ボス・深淵の領主が出現。倒せばクリアです。永久のレベル成長と才能ポイントを獲得：N1 +50、N2 +100、N3 +200。報酬はローカルに自動保存され、次のゲームにも引き継がれます。", "10웨이브를 모두 처치하면 최종 보스 심연의 군주가 나타납니다. 격파하면 클리어하며 영구 레벨 성장과 특성 포인트를 얻습니다: N1 +50, N2 +100, N3 +200. 보상은 로컬에 자동 저장되어 다음 게임에도 유지됩니다.", "Clear wave 10 to face the final boss, the Abyss Lord. Defeat it to win. Earn permanent level-up growth and talent points: N1 +50, N2 +100, N3 +200. Rewards save locally and remain available in your next game."),
        E("玩法指引", "遊び方ガイド", "플레이 가이드", "Gameplay Guide"), E("上一步", "前へ", "이전", "Previous"), E("下一步", "次へ", "다음", "Next"), E("收起", "折りたたむ", "접기", "Hide"), E("完成", "完了", "완료", "Done"), E("角色档案", "キャラクター情報", "캐릭터 정보", "CHARACTER PROFILE"), E("战斗属性", "戦闘能力", "전투 능력치", "Combat Stats"), E("生存属性", "生存能力", "생존 능력치", "Survival Stats"), E("生命恢复", "HP回復", "체력 회복", "HP Regeneration"), E("魔力恢复", "MP回復", "마나 회복", "MP Regeneration"), E("存活", "生存", "생존", "Alive"), E("已阵亡", "死亡", "사망", "Defeated"), E("按住 C 查看 · 松开关闭", "C長押しで表示・離すと閉じる", "C를 누르면 표시 · 놓으면 닫기", "Hold C to view · Release to close"),
        E("设置", "設定", "설정", "Settings"), E("游戏设置", "ゲーム設定", "게임 설정", "Game Settings"), E("界面语言", "表示言語", "인터페이스 언어", "Interface Language"), E("切换立即生效，并自动保存语言选择", "変更はすぐに反映され、言語選択は自動保存されます", "변경은 즉시 적용되며 언어 선택은 자동 저장됩니다", "Changes apply immediately. Your language selection is saved automatically."),
        E("选择防守难度", "防衛難易度を選択", "방어 난이도 선택", "SELECT DIFFICULTY"), E("难度决定全部怪物属性、波次数量与通关后的永久成长奖励", "難易度は敵の能力、出現数、クリア時の永久成長報酬に影響します", "난이도는 적 능력치, 웨이브 수량, 클리어 영구 성장 보상에 영향을 줍니다", "Difficulty affects enemy stats, wave size, and permanent clear rewards"),
        E("选择守卫者", "守護者を選択", "수호자 선택", "SELECT YOUR GUARDIAN"), E("当前难度", "現在の難易度", "현재 난이도", "Current difficulty"), E("选择职业后将进入天赋树，点击确定才正式开局", "クラス選択後に才能ツリーへ移動します。確定するとゲーム開始です", "직업 선택 후 특성 트리로 이동하며, 확인해야 게임이 시작됩니다", "After choosing a class, configure talents and confirm to begin"), E("返回难度选择", "難易度選択へ戻る", "난이도 선택으로 돌아가기", "Back to difficulty selection"), E("返回选择职业", "クラス選択に戻る", "직업 선택으로 돌아가기", "Back to Class Selection"),
        // 难度与职业
        E("标准防守", "標準防衛", "표준 방어", "Standard Defense"), E("强化入侵", "強化侵攻", "강화 침공", "Empowered Invasion"), E("深渊灾变", "深淵災厄", "심연 재앙", "Abyssal Cataclysm"), E("怪物生命", "敵のHP", "적 체력", "Enemy HP"), E("怪物攻击", "敵の攻撃力", "적 공격력", "Enemy Attack"), E("波次数量", "ウェーブ数", "웨이브 수량", "Wave Count"), E("标准移动速度", "標準移動速度", "표준 이동 속도", "Standard Move Speed"), E("怪物移动速度", "敵の移動速度", "적 이동 속도", "Enemy Move Speed"), E("通关奖励", "クリア報酬", "클리어 보상", "Clear Reward"), E("成长属性", "成長能力", "성장 능력치", "Growth Stats"), E("永久成长", "永久成長", "영구 성장", "Permanent Growth"), E("可用天赋点", "利用可能な才能ポイント", "사용 가능 특성 포인트", "Available Talent Points"), E("推荐", "おすすめ", "추천", "RECOMMENDED"), E("点击选择", "クリックして選択 ", "클릭하여 선택 ", "Choose "),
        E("前排战士 · 生存与范围近战", "前衛戦士・生存力と範囲近接", "전열 전사 · 생존 및 광역 근접", "Frontline warrior · survival and area melee"), E("远程射手 · 高攻速与追踪弹道", "遠距離射手・高速攻撃と追尾弾", "원거리 궁수 · 빠른 공격과 추적 투사체", "Ranged archer · rapid attacks and tracking projectiles"), E("元素法师 · 大范围伤害与控制", "元素魔術師・広範囲ダメージと制御", "원소 마법사 · 광역 피해와 제어", "Elemental mage · area damage and control"), E("剑士", "剣士", "검사", "Swordsman"), E("弓箭手", "アーチャー", "궁수", "Archer"), E("法师", "魔術師", "마법사", "Mage"), E("回血波", "回復波", "회복의 파동", "Healing Wave"), E("突击姿态", "突撃姿勢", "돌격 태세", "Assault Stance"), E("坚韧", "不屈", "강인함", "Tenacity"), E("地震爆炸", "地震爆発", "지진 폭발", "Seismic Blast"), E("多重分裂箭", "多重分裂矢", "다중 분열 화살", "Splinter Volley"), E("箭雨", "矢の雨", "화살비", "Arrow Rain"), E("树胶陷阱", "樹脂の罠", "수지 덫", "Sap Trap"), E("穿梭箭", "貫通矢", "관통 화살", "Piercing Arrow"), E("火球术", "ファイアボール", "화염구", "Fireball"), E("黑洞", "ブラックホール", "블랙홀", "Black Hole"), E("冰冻术", "凍結術", "빙결술", "Freeze"), E("火焰爆发", "フレイムバースト", "화염 폭발", "Flame Burst"),
        E("初级练功房", "初級訓練場", "초급 훈련장", "Beginner Training Room"), E("中级练功房", "中級訓練場", "중급 훈련장", "Intermediate Training Room"), E("上级练功房", "上級訓練場", "상급 훈련장", "Advanced Training Room"), E("高级练功房", "高級訓練場", "고급 훈련장", "Expert Training Room"), E("特级练功房", "特級訓練場", "특급 훈련장", "Master Training Room"), E("火龙副本", "火竜ダンジョン", "화룡 던전", "Fire Dragon Dungeon"), E("水龙副本", "水竜ダンジョン", "수룡 던전", "Water Dragon Dungeon"), E("木龙副本", "木竜ダンジョン", "목룡 던전", "Wood Dragon Dungeon"), E("怪物出口", "モンスター出口", "몬스터 출구", "Monster Exit"), E("通往：", "行き先：", "목적지: ", "Destination: "), E("主基地", "本拠地", "주 기지", "Main Base"), E("游戏已暂停 · 装备与荣誉商店", "一時停止中・装備と名誉ショップ", "일시 정지 · 장비 및 명예 상점", "PAUSED · EQUIPMENT & HONOR SHOP"), E("开局天赋树", "開始時の才能ツリー", "시작 특성 트리", "STARTING TALENT TREE"), E("天赋树", "才能ツリー", "특성 트리", "TALENT TREE"), E("确定天赋并开始游戏", "才能を確定してゲーム開始", "특성 확정 및 게임 시작", "Confirm Talents & Start"), E("剩余天赋点", "残り才能ポイント", "남은 특성 포인트", "Talent Points Left"), E("白色投入50点解锁绿色", "白に50ポイントで緑を解放", "흰색에 50포인트 투자 시 초록 해금", "Spend 50 in White to unlock Green"), E("绿色投入200点解锁蓝色", "緑に200ポイントで青を解放", "초록에 200포인트 투자 시 파랑 해금", "Spend 200 in Green to unlock Blue"), E("蓝色投入200点解锁紫色", "青に200ポイントで紫を解放", "파랑에 200포인트 투자 시 보라 해금", "Spend 200 in Blue to unlock Purple"), E("阿尔法", "アルファ", "알파", "Alpha"), E("贝塔", "ベータ", "베타", "Beta"), E("西塔", "シータ", "세타", "Theta"), E("血", "血", "혈", "Blood"), E("毒", "毒", "독", "Poison"), E("雷", "雷", "번개", "Lightning"), E("火", "火", "화염", "Fire"), E("白色等级", "白ランク", "흰색 등급", "White Tier"), E("绿色等级", "緑ランク", "초록 등급", "Green Tier"), E("蓝色等级", "青ランク", "파랑 등급", "Blue Tier"), E("紫色等级", "紫ランク", "보라 등급", "Purple Tier"), E("已学习", "習得済み", "습득 완료", "Learned"), E("点击学习", "クリックして習得", "클릭하여 습득", "Click to Learn"), E("未解锁", "未解放", "잠김", "Locked"), E("天赋", "才能", "특성", " Talents"), E("基地被摧毁", "本拠地が破壊されました", "기지가 파괴되었습니다", "THE BASE HAS FALLEN"), E("防守成功", "防衛成功", "방어 성공", "DEFENSE COMPLETE"), E("重新开始", "再スタート", "다시 시작", "Restart"), E("最终BOSS · 深渊领主来袭", "最終BOSS・深淵の王が襲来", "최종 보스 · 심연의 군주 등장", "FINAL BOSS · ABYSS LORD INCOMING"), E("波敌人来袭", "ウェーブ襲来", "웨이브 적 등장", " enemy wave incoming"), E("玩家已阵亡", "プレイヤー死亡", "플레이어 사망", "PLAYER DEFEATED"), E("秒后在基地复活", "秒後に本拠地で復活", "초 후 기지에서 부활", "s until revival at base"), E("剩余怪物", "残りの敵", "남은 적", "Enemies Left"), E("下一波", "次のウェーブ", "다음 웨이브", "Next Wave"), E("第 ", "第", "제 ", "Wave "), E(" 波", " ウェーブ", " 웨이브", ""), E("基地生命", "本拠地HP", "기지 체력", "Base HP"), E("生命", "HP", "체력", "HP"), E("魔力", "MP", "마나", "MP"), E("经验", "経験値", "경험치", "XP"), E("金币", "ゴールド", "골드", "Gold"), E("荣誉", "名誉", "명예", "Honor"), E("火龙心", "火竜の心", "화룡의 심장", "Fire Dragon Heart"), E("水龙心", "水竜の心", "수룡의 심장", "Water Dragon Heart"), E("转生书", "転生の書", "환생의 서", "Rebirth Tome"), E("可用技能点", "利用可能なスキルポイント", "사용 가능 스킬 포인트", "Skill Points"), E("技能", "スキル", "스킬", "Skills"), E("主动", "アクティブ", "액티브", "Active"), E("被动", "パッシブ", "패시브", "Passive"), E("最低50级", "最低Lv.50", "최소 50레벨", "Requires Lv.50"), E("最高1级", "最大Lv.1", "최대 1레벨", "Max Lv.1"), E("基地等级", "本拠地レベル", "기지 레벨", "Base Level"), E("基础生命", "基本HP", "기본 체력", "Base HP"), E("每次升级", "アップグレード毎", "업그레이드마다", "Per Upgrade"), E("升级基地", "本拠地を強化", "기지 업그레이드", "Upgrade Base"), E("新手", "初心者", "초보", "Beginner "), E("下级", "下級", "하급", "Lower "), E("中级", "中級", "중급", "Intermediate "), E("武器", "武器", "무기", "Weapon"), E("防具", "防具", "방어구", "Armor"), E("项链", "ネックレス", "목걸이", "Necklace"), E("戒指", "指輪", "반지", "Ring"), E("面具", "仮面", "가면", "Mask"), E("鞋", "靴", "신발", "Shoes"), E("手套", "手袋", "장갑", "Gloves"), E("手镯", "腕輪", "팔찌", "Bracelet"), E("斗篷", "マント", "망토", "Cloak"), E("弓", "弓", "활", "Bow"), E("购买属性", "購入能力", "구매 능력치", "Purchase Bonus"), E("当前装备属性", "現在の装備能力", "현재 장비 능력치", "Current Item Bonus"), E("强化每级", "強化1段階毎", "강화 단계당", "Per Enhancement"), E("已达到当前最高品质", "現在の最高品質です", "현재 최고 등급입니다", "Maximum tier reached"), E("随机附魔", "ランダム付与", "무작위 마법부여", "Random Enchant"), E("重新附魔", "再付与", "재마법부여", "Reroll Enchant"), E("附魔：", "付与：", "마법부여: ", "Enchant: "), E("强化", "強化", "강화", "Enhance"), E("进阶", "昇級", "진급", "Advance"), E("购买", "購入", "구매", "Buy"), E("颗", "個", "개", " "), E("立刻开怪", "直ちにウェーブ開始", "즉시 웨이브 시작", "Start Wave Now"), E("立即开始下一波；使用后必须等本波怪物全部清完，才能再次使用。", "次のウェーブを直ちに開始します。現在の敵を全滅させるまで再使用できません。", "다음 웨이브를 즉시 시작합니다. 현재 적을 모두 처치할 때까지 재사용할 수 없습니다.", "Immediately starts the next wave. Cannot be reused until that wave is cleared."), E("本波清完后可再次使用", "このウェーブ終了後に再使用可能", "이번 웨이브 처치 후 재사용 가능", "Available after clearing this wave"), E("爆炸锅", "爆発鍋", "폭발 냄비", "Blast Pot"), E("流血技能", "出血スキル", "출혈 스킬", "Bleed Skill"), E("防御反击", "防御反撃", "방어 반격", "Defensive Counter"), E("兑换", "交換", "교환", "Exchange"), E("已兑换", "交換済み", "교환 완료", "Redeemed"), E("已选择其他荣誉技能", "別の名誉スキルを選択済み", "다른 명예 스킬 선택됨", "Another honor skill is selected"), E("荣誉技能只能选择一个。", "名誉スキルは1つだけ選択できます。", "명예 스킬은 하나만 선택할 수 있습니다.", "Only one honor skill may be selected."),
        E("攻击力", "攻撃力", "공격력", "Attack"), E("防御力", "防御力", "방어력", "Defense"), E("移动速度", "移動速度", "이동 속도", "Move Speed"), E("攻击速度", "攻撃速度", "공격 속도", "Attack Speed"), E("攻速", "攻撃速度", "공격 속도", "Attack Speed"), E("吸血", "ライフスティール", "생명력 흡수", "Life Steal"), E("暴击伤害", "クリティカルダメージ", "치명타 피해", "Critical Damage"), E("暴击率", "クリティカル率", "치명타 확률", "Critical Chance"), E("额外伤害", "追加ダメージ", "추가 피해", "Bonus Damage"), E("伤害减免", "ダメージ軽減", "피해 감소", "Damage Reduction"), E("生命值", "HP", "체력", "Max HP"), E("无视护甲", "防御無視", "방어 무시", "Armor Penetration"), E("技能伤害", "スキルダメージ", "스킬 피해", "Skill Damage"), E("当前所有属性", "現在の全能力", "현재 모든 능력치", "CURRENT STATS"), E("等级", "レベル", "레벨", "Level"), E("转生", "転生", "환생", "Rebirth"), E("攻击距离", "攻撃範囲", "공격 거리", "Attack Range"), E("生命/魔力恢复", "HP/MP回復", "체력/마나 회복", "HP/MP Regen"), E("当前每级成长", "現在のレベル成長", "현재 레벨당 성장", "Current Growth per Level"), E("其中永久加成", "永久ボーナス", "영구 보너스", "Permanent Portion"), E("转生成长倍率", "転生成長倍率", "환생 성장 배율", "Rebirth Growth Multiplier"), E("攻击时3%获得3%攻击力，持续5秒", "攻撃時3%で攻撃力+3%（5秒）", "공격 시 3% 확률로 공격력 +3% (5초)", "3% on attack: +3% Attack for 5s"), E("攻击时5%获得50攻击力，持续5秒", "攻撃時5%で攻撃力+50（5秒）", "공격 시 5% 확률로 공격력 +50 (5초)", "5% on attack: +50 Attack for 5s"), E("击杀时8%获得100攻击力，持续5秒", "撃破時8%で攻撃力+100（5秒）", "처치 시 8% 확률로 공격력 +100 (5초)", "8% on kill: +100 Attack for 5s"), E("满血敌人伤害 +10%", "HP満タンの敵へのダメージ+10%", "체력이 가득 찬 적 대상 피해 +10%", "+10% damage to full-HP enemies"), E("对BOSS伤害 +5%", "BOSSへのダメージ+5%", "보스 대상 피해 +5%", "+5% damage to bosses"), E("直接击杀生命低于5%的敌人", "HP5%未満の敵を即死", "체력 5% 미만 적 즉사", "Execute enemies below 5% HP"), E("攻击时3%获得20%攻速，持续5秒", "攻撃時3%で攻撃速度+20%（5秒）", "공격 시 3% 확률로 공격 속도 +20% (5초)", "3% on attack: +20% Attack Speed for 5s"), E("攻击时5%获得30%攻速，持续5秒", "攻撃時5%で攻撃速度+30%（5秒）", "공격 시 5% 확률로 공격 속도 +30% (5초)", "5% on attack: +30% Attack Speed for 5s"), E("击杀时8%获得50%攻速，持续5秒", "撃破時8%で攻撃速度+50%（5秒）", "처치 시 8% 확률로 공격 속도 +50% (5초)", "8% on kill: +50% Attack Speed for 5s"), E("命中获得3%攻速，最多10层", "命中で攻撃速度+3%、最大10スタック", "명중 시 공격 속도 +3%, 최대 10중첩", "Hits grant 3% Attack Speed, up to 10 stacks"), E("每次攻击发射0.3倍攻击弹幕", "各攻撃で0.3倍攻撃力の追加弾", "공격마다 공격력 0.3배 추가 투사체", "Each attack fires a 0.3x Attack projectile"), E("暴击时获得20%攻速，持续5秒", "クリティカル時に攻撃速度+20%（5秒）", "치명타 시 공격 속도 +20% (5초)", "Critical hits grant 20% Attack Speed for 5s"), E("暴击时获得3%攻击力，持续5秒", "クリティカル時に攻撃力+3%（5秒）", "치명타 시 공격력 +3% (5초)", "Critical hits grant 3% Attack for 5s"), E("暴击时获得5%暴击率，持续5秒", "クリティカル時にクリティカル率+5%（5秒）", "치명타 시 치명타 확률 +5% (5초)", "Critical hits grant 5% Critical Chance for 5s"), E("暴击使敌人攻速与移速降低20%", "クリティカルで敵の攻撃・移動速度-20%", "치명타 시 적 공격·이동 속도 -20%", "Critical hits reduce enemy attack and move speed by 20%"), E("连续3次暴击产生范围50爆炸", "3連続クリティカルで範囲50の爆発", "3회 연속 치명타 시 반경 50 폭발", "Three consecutive critical hits cause a radius-50 explosion"), E("攻击3%施加流血", "攻撃時3%で出血を付与", "공격 시 3% 확률로 출혈 부여", "3% on attack to inflict Bleed"), E("流血时间 +0.5秒", "出血時間+0.5秒", "출혈 지속 시간 +0.5초", "Bleed duration +0.5s"), E("流血敌人防御 -5%", "出血中の敵の防御-5%", "출혈 적 방어력 -5%", "Bleeding enemies have -5% Defense"), E("流血敌人死亡获得3%攻击", "出血中の敵を倒すと攻撃力+3%", "출혈 적 처치 시 공격력 +3%", "Killing a bleeding enemy grants 3% Attack"), E("流血可叠3层", "出血は最大3スタック", "출혈 최대 3중첩", "Bleed stacks up to 3 times"), E("攻击流血敌人暴击率 +5%", "出血中の敵へのクリティカル率+5%", "출혈 적 공격 시 치명타 확률 +5%", "+5% Critical Chance against bleeding enemies"), E("攻击5%施加最多10层中毒", "攻撃時5%で毒を付与（最大10スタック）", "공격 시 5% 확률로 중독 부여 (최대 10중첩)", "5% on attack to inflict Poison, up to 10 stacks"), E("中毒持续 +1秒", "毒の持続時間+1秒", "중독 지속 시간 +1초", "Poison duration +1s"), E("攻击中毒敌人额外0.1倍伤害", "毒状態の敵に追加0.1倍ダメージ", "중독 적에게 추가 0.1배 피해", "Deal an extra 0.1x damage to poisoned enemies"), E("5层中毒使敌人减速15%", "毒5スタックで敵を15%減速", "중독 5중첩 시 적 이동 속도 -15%", "5 Poison stacks slow enemies by 15%"), E("满层中毒死亡扩散", "最大毒スタックの敵が死亡時に毒を拡散", "최대 중독 적 사망 시 중독 확산", "Max-stack Poison spreads on death"), E("攻击5%感电并麻痹0.5秒", "攻撃時5%で感電・0.5秒麻痺", "공격 시 5% 확률로 감전 및 0.5초 마비", "5% on attack to Shock and paralyze for 0.5s"), E("闪电链目标 +1", "チェインライトニング対象+1", "연쇄 번개 대상 +1", "Chain Lightning targets +1"), E("闪电链目标 +2", "チェインライトニング対象+2", "연쇄 번개 대상 +2", "Chain Lightning targets +2"), E("感电概率 +3%", "感電確率+3%", "감전 확률 +3%", "Shock chance +3%"), E("攻击感电敌人20%触发闪电链", "感電中の敵への攻撃時20%でチェインライトニング", "감전 적 공격 시 20% 확률로 연쇄 번개", "20% chance to chain lightning when attacking shocked enemies"), E("再次感电时落雷", "感電中の敵を再感電させると落雷", "감전 적에게 다시 감전 부여 시 낙뢰", "Reapplying Shock calls down lightning"), E("攻击3%施加燃烧", "攻撃時3%で炎上を付与", "공격 시 3% 확률로 연소 부여", "3% on attack to inflict Burn"), E("燃烧死亡留下火坑", "炎上中の敵が死亡時に火炎地帯を残す", "연소 적 사망 시 화염 지대 생성", "Burning enemies leave a fire pool on death"), E("暴击击杀火坑范围100", "クリティカル撃破時の火炎地帯が範囲100", "치명타 처치 시 화염 지대 반경 100", "Critical kills create a radius-100 fire pool"), E("攻击燃烧敌人获得暴击伤害", "炎上中の敵への攻撃でクリティカルダメージ上昇", "연소 적 공격 시 치명타 피해 증가", "Attacking burning enemies grants Critical Damage"), E("暴击燃烧敌人获得暴击率", "炎上中の敵へのクリティカルでクリティカル率上昇", "연소 적 치명타 시 치명타 확률 증가", "Critical hits on burning enemies grant Critical Chance"), E("燃烧敌人受到伤害 +8%", "炎上中の敵が受けるダメージ+8%", "연소 적이 받는 피해 +8%", "Burning enemies take 8% more damage"), E("攻击时5%回复500生命", "攻撃時5%でHP500回復", "공격 시 5% 확률로 체력 500 회복", "5% on attack: restore 500 HP"), E("攻击时4%回复500生命", "攻撃時4%でHP500回復", "공격 시 4% 확률로 체력 500 회복", "4% on attack: restore 500 HP"), E("攻击时3%回复500生命", "攻撃時3%でHP500回復", "공격 시 3% 확률로 체력 500 회복", "3% on attack: restore 500 HP"), E("攻击时3%回复100魔力", "攻撃時3%でMP100回復", "공격 시 3% 확률로 마나 100 회복", "3% on attack: restore 100 MP"), E("攻击时2%回复100魔力", "攻撃時2%でMP100回復", "공격 시 2% 확률로 마나 100 회복", "2% on attack: restore 100 MP"), E("攻击时1%回复100魔力", "攻撃時1%でMP100回復", "공격 시 1% 확률로 마나 100 회복", "1% on attack: restore 100 MP"), E("暴击时2%使敌人攻速-10%", "クリティカル時2%で敵の攻撃速度-10%", "치명타 시 2% 확률로 적 공격 속도 -10%", "2% on critical hit: enemy Attack Speed -10%"), E("暴击时2%使敌人命中率-10%", "クリティカル時2%で敵の命中率-10%", "치명타 시 2% 확률로 적 명중률 -10%", "2% on critical hit: enemy Accuracy -10%"), E("攻击时5%爆炸，命中点范围100内所有敌人受到2倍攻击力伤害。", "攻撃時5%で爆発し、着弾点の範囲100に2倍攻撃力ダメージ。", "공격 시 5% 확률로 폭발하여 명중 지점 반경 100에 공격력 2배 피해.", "5% on attack: explode for 2x Attack in radius 100."), E("攻击时8%对单体造成5倍伤害并流血5秒，降低10%防御。", "攻撃時8%で単体に5倍ダメージ、5秒出血、防御-10%。", "공격 시 8% 확률로 단일 대상에 5배 피해, 5초 출혈, 방어력 -10%.", "8% on attack: deal 5x damage, Bleed for 5s, and reduce Defense by 10%."), E("受到伤害时3%触发，范围200造成2倍防御力伤害。", "被ダメージ時3%で範囲200に防御力2倍ダメージ。", "피격 시 3% 확률로 반경 200에 방어력 2배 피해.", "3% when hit: deal 2x Defense damage in radius 200."), E("兑换1颗火龙心，可重复兑换。", "火竜の心1個と交換。繰り返し可能。", "화룡의 심장 1개 교환. 반복 가능.", "Exchange for 1 Fire Dragon Heart. Repeatable."), E("兑换1颗水龙心，可重复兑换。", "水竜の心1個と交換。繰り返し可能。", "수룡의 심장 1개 교환. 반복 가능.", "Exchange for 1 Water Dragon Heart. Repeatable."), E("基础生命 10000\n每次升级：最大生命 +1000\n并随机获得本局成长 10%～100%\n基地每秒恢复最大生命1%", "基本HP 10000\n強化毎：最大HP +1000\n今回の成長をランダムで10%～100%獲得\n本拠地は毎秒最大HPの1%回復", "기본 체력 10000\n업그레이드마다: 최대 체력 +1000\n이번 게임 성장 10%~100% 무작위 획득\n기지는 초당 최대 체력의 1% 회복", "Base HP 10000\nEach upgrade: Max HP +1000\nGain 10%–100% random run growth\nBase restores 1% Max HP per second"),
        E("主动｜100MP｜10秒CD\n3波×5箭；前0.5秒直线，之后缓慢追踪；存在2秒\n每箭", "アクティブ｜100MP｜CD10秒\n3波×5本。最初の0.5秒は直進後、緩やかに追尾。存在2秒\n矢1本あたり", "액티브｜100MP｜재사용 10초\n3회×5발. 처음 0.5초 직진 후 천천히 추적. 2초 유지\n화살당", "Active | 100 MP | 10s CD\n3 waves × 5 arrows; straight for 0.5s, then slow tracking; lasts 2s\nEach arrow deals "), E("倍伤害，每怪最多10箭", "倍ダメージ、敵1体につき最大10本", "배 피해, 적 하나당 최대 10발", "x damage; max 10 arrows per enemy"), E("主动｜100MP｜10秒CD\n火球最远500，范围200造成", "アクティブ｜100MP｜CD10秒\n火球は最大500進み、範囲200に", "액티브｜100MP｜재사용 10초\n화염구 최대 거리 500, 반경 200에", "Active | 100 MP | 10s CD\nFireball travels up to 500 and deals "), E("主动｜200MP｜10秒CD｜半径200\n造成", "アクティブ｜200MP｜CD10秒｜半径200\n", "액티브｜200MP｜재사용 10초｜반경 200\n", "Active | 200 MP | 10s CD | radius 200\nDeals "), E("倍攻击伤害，恢复伤害10%生命", "倍攻撃力ダメージ、与ダメージの10%を回復", "배 공격력 피해, 피해의 10%만큼 체력 회복", "x Attack damage and heals 10% of damage dealt"), E("主动｜300MP｜15秒CD｜箭雨\n向天射箭，1秒后落在鼠标处；半径200造成", "アクティブ｜300MP｜CD15秒｜矢の雨\n上空へ矢を放ち、1秒後にカーソル位置の半径200へ", "액티브｜300MP｜재사용 15초｜화살비\n하늘로 화살을 쏘고 1초 후 마우스 위치 반경 200에", "Active | 300 MP | 15s CD | Arrow Rain\nFire skyward; after 1s, radius 200 at cursor deals "), E("主动｜300MP｜20秒CD\n攻击+20%、移速+50，持续10秒；红色粒子持续喷发", "アクティブ｜300MP｜CD20秒\n攻撃+20%、移動速度+50、10秒持続。赤い粒子を放出", "액티브｜300MP｜재사용 20초\n공격 +20%, 이동 속도 +50, 10초 지속. 붉은 입자 방출", "Active | 300 MP | 20s CD\n+20% Attack and +50 Move Speed for 10s with red particles"), E("被动｜最高1级\n生命低于50%提高攻击，10%生命时最高提高30%", "パッシブ｜最大Lv.1\nHP50%未満で攻撃上昇、HP10%で最大+30%", "패시브｜최대 1레벨\n체력 50% 미만일 때 공격 증가, 체력 10%에서 최대 +30%", "Passive | Max Lv.1\nAttack rises below 50% HP, up to +30% at 10% HP"), E("主动｜300MP｜20秒CD｜最高1级\n陷阱持续5秒，范围150伤害并减速", "アクティブ｜300MP｜CD20秒｜最大Lv.1\n罠は5秒持続し、範囲150にダメージと減速", "액티브｜300MP｜재사용 20초｜최대 1레벨\n덫은 5초 지속되며 반경 150에 피해와 감속", "Active | 300 MP | 20s CD | Max Lv.1\nTrap lasts 5s, damaging and slowing in radius 150"), E("主动｜400MP｜20秒CD｜最高1级\n鼠标范围150造成2倍伤害并冰冻2秒", "アクティブ｜400MP｜CD20秒｜最大Lv.1\nカーソル位置の範囲150に2倍ダメージ、2秒凍結", "액티브｜400MP｜재사용 20초｜최대 1레벨\n마우스 위치 반경 150에 2배 피해 및 2초 빙결", "Active | 400 MP | 20s CD | Max Lv.1\nDeal 2x damage and Freeze for 2s in radius 150 at cursor"), E("主动｜500MP｜30秒CD｜最低50级\n半径300造成5倍伤害并眩晕3秒", "アクティブ｜500MP｜CD30秒｜最低Lv.50\n半径300に5倍ダメージ、3秒スタン", "액티브｜500MP｜재사용 30초｜최소 50레벨\n반경 300에 5배 피해 및 3초 기절", "Active | 500 MP | 30s CD | Requires Lv.50\nDeal 5x damage and Stun for 3s in radius 300"), E("主动｜500MP｜30秒CD｜最低50级\n宽100、最远1000，7倍伤害并击退50", "アクティブ｜500MP｜CD30秒｜最低Lv.50\n幅100・最大1000、7倍ダメージで50ノックバック", "액티브｜500MP｜재사용 30초｜최소 50레벨\n폭 100, 최대 1000, 7배 피해 및 50 밀쳐냄", "Active | 500 MP | 30s CD | Requires Lv.50\nWidth 100, range 1000; 7x damage and 50 knockback"), E("主动｜300MP｜15秒CD｜最远300\n黑洞持续4秒；每0.5秒造成0.3倍伤害，并以500速度将200范围敌人随机吸向中心30范围", "アクティブ｜300MP｜CD15秒｜最大300\nブラックホールは4秒持続。0.5秒毎に0.3倍ダメージ、範囲200の敵を速度500で中心30へ吸引", "액티브｜300MP｜재사용 15초｜최대 300\n블랙홀 4초 지속. 0.5초마다 0.3배 피해, 반경 200 적을 속도 500으로 중심 30 안으로 흡인", "Active | 300 MP | 15s CD | range 300\nBlack hole lasts 4s; every 0.5s deals 0.3x damage and pulls enemies within 200 toward the inner 30 at speed 500"), E("主动｜700MP｜30秒CD｜最低50级\n自身范围400持续3秒，每0.3秒造成伤害", "アクティブ｜700MP｜CD30秒｜最低Lv.50\n自身の範囲400に3秒間、0.3秒毎にダメージ", "액티브｜700MP｜재사용 30초｜최소 50레벨\n자신 주변 반경 400에 3초간 0.3초마다 피해", "Active | 700 MP | 30s CD | Requires Lv.50\nDeal damage every 0.3s for 3s in radius 400 around self"),
        E("B  商店\u3000V  天赋树\nC  属性\u3000H  返回基地\nWASD  移动\u30001～4  技能", "B  ショップ\u3000V  才能ツリー\nC  能力\u3000H  本拠地へ\nWASD  移動\u30001～4  スキル", "B  상점\u3000V  특성 트리\nC  능력치\u3000H  기지 귀환\nWASD  이동\u30001~4  스킬", "B Shop   V Talents\nC Stats   H Return Base\nWASD Move   1–4 Skills"), E("防守成功\n永久升级成长每项 +", "防衛成功\n永久成長の各能力 +", "방어 성공\n영구 성장 능력치 각각 +", "DEFENSE COMPLETE\nEach permanent growth stat +"), E("永久天赋点 +", "永久才能ポイント +", "영구 특성 포인트 +", "Permanent Talent Points +"), E("未命中", "ミス", "빗나감", "MISS"), E("眩晕", "スタン", "기절", "STUN"), E("减速", "スロー", "감속", "SLOWED"), E("感电", "感電", "감전", "SHOCKED"), E("命中率降低", "命中率低下", "명중률 감소", "ACCURACY DOWN"), E("中毒", "毒", "중독", "POISONED"), E("流血", "出血", "출혈", "BLEEDING"), E("燃烧", "炎上", "연소", "BURNING"), E("暴击！", "クリティカル！", "치명타!", "CRITICAL!"), E("关闭", "閉じる", "닫기", "Close"), E("返回基地", "本拠地へ戻る", "기지로 귀환", "Return to Base"), E("商店（暂停）", "ショップ（一時停止）", "상점(일시 정지)", "Shop (Pause)"), E("天赋树（暂停）", "才能ツリー（一時停止）", "특성 트리(일시 정지)", "Talent Tree (Pause)"), E("按住查看属性", "長押しで能力表示", "길게 눌러 능력치 보기", "Hold to View Stats"), E("普通攻击自动锁敌", "通常攻撃は自動照準", "기본 공격 자동 조준", "Basic attacks auto-target"), E("鼠标指定技能方向与位置", "マウスでスキル方向と位置を指定", "마우스로 스킬 방향과 위치 지정", "Mouse aims skill direction and position"), E("初级\n练功房", "初級\n訓練場", "초급\n훈련장", "Beginner\nTraining"), E("中级\n练功房", "中級\n訓練場", "중급\n훈련장", "Intermediate\nTraining"), E("上级\n练功房", "上級\n訓練場", "상급\n훈련장", "Advanced\nTraining"), E("高级\n练功房", "高級\n訓練場", "고급\n훈련장", "Expert\nTraining"), E("特级\n练功房", "特級\n訓練場", "특급\n훈련장", "Master\nTraining"),
        E("护甲", "防御", "방어력", "Armor"), E("移速", "移動速度", "이동 속도", "Move Speed"), E("普通攻击距离", "通常攻撃範囲", "기본 공격 거리", "Basic Attack Range"), E("移动", "移動", "이동", "Move"), E("点", "pt", "포인트", " pts"), E("无", "なし", "없음", "None"), E("秒", "秒", "초", "s"), E("倍伤害", "倍ダメージ", "배 피해", "x damage"), E("范围", "範囲", "범위", "radius "), E("持续", "持続", "지속", " for "), E("造成", "与える", "가함", "Deals "), E("恢复", "回復", "회복", "restore "), E("伤害", "ダメージ", "피해", "damage"), E("敌人", "敵", "적", "enemies"), E("攻击", "攻撃", "공격", "attack"), E("防御", "防御", "방어", "defense"), E("/级", "/Lv.", "/레벨", "per level")
    };
    /// <summary>
    /// Meaningful only after EnsureLoaded has run. Public reads therefore go through Current, which
    /// loads first.
    /// </summary>
    static GameLanguage current;
    /// <summary>
    /// Caches one Font per language. FontFor fills it lazily.
    /// </summary>
    static readonly Dictionary<GameLanguage, Font> fonts = new Dictionary<GameLanguage, Font>();
    /// <summary>
    /// Becomes true on the first public call and is never reset, so the saved language is read and
    /// the table sorted once per process.
    /// </summary>
    static bool loaded;
    /// <summary>
    /// Starts at 0 and rises by one on every SetLanguage call, even when the same language is set
    /// again. A copy taken earlier that no longer equals Version means the language may have
    /// changed since then.
    /// </summary>
    static int version;
    /// <summary>
    /// The entries sorted by key length, longest first. Translate walks this array, never entries
    /// directly.
    /// </summary>
    static Entry[] ordered;
    /// <summary>
    /// Loads the saved setting on first read, so the value is never the uninitialised default.
    /// </summary>
    public static GameLanguage Current { get { EnsureLoaded(); return current; } }
    public static int Version { get { EnsureLoaded(); return version; } }
    /// <summary>
    /// Does the one-time setup: it reads the saved language and builds the sorted key list. Every
    /// public member except AvailableLanguages calls it first, so whichever of them runs first pays
    /// the sorting cost.
    /// </summary>
    static void EnsureLoaded() {
        // The flag is set before the work, so a nested or repeated call returns immediately.
        if (loaded) return; loaded = true;
        // With no saved key, PlayerPrefs returns 0. Any stored value outside 0–4 is clamped into
        // that range. The key name must stay the same as the one SetLanguage writes, or the choice
        // is lost between runs.
        current = (GameLanguage)Mathf.Clamp(PlayerPrefs.GetInt("DefenseMap.Language", 0), 0, 4);
        // Longest first lets a longer key claim its text before any shorter key inside it is
        // tried. For example, "生命值" becomes "Max HP" before "生命" ("HP") gets a chance, instead of
        // leaving "HP值". Keys of equal length keep their table order.
        ordered = entries.OrderByDescending(x => x.zh.Length).ToArray();
    }
    /// <summary>
    /// Calls EnsureLoaded first so the sorted list exists and the one-time load cannot later
    /// replace the new choice with the stored one. The value is stored exactly as given, and is
    /// clamped into 0–4 only when a later load reads it back. PlayerPrefs.Save writes it to disk
    /// immediately.
    /// </summary>
    public static void SetLanguage(GameLanguage language) { EnsureLoaded(); current = language; version++; PlayerPrefs.SetInt("DefenseMap.Language", (int)language); PlayerPrefs.Save(); }
    /// <summary>
    /// Looked up from Current on every read, so a language change shows up the next time this is
    /// read. The font object itself comes from the per-language cache.
    /// </summary>
    public static Font CurrentFont { get { return FontFor(Current); } }
    /// <summary>
    /// Returns the font for the given language, building it on first request. The cache entry is
    /// tested with Unity's object truthiness, so a font that has since been destroyed counts as
    /// missing and is rebuilt rather than returned.
    /// </summary>
    public static Font FontFor(GameLanguage language) {
        EnsureLoaded();
        if (fonts.TryGetValue(language, out var cached) && cached) return cached;
        // Font family names, in order of preference for each language. Simplified Chinese, and any
        // language not matched below, take the last list.
        string[] names;
        if (language == GameLanguage.TraditionalChinese) names = new[] { "Microsoft JhengHei UI", "Microsoft JhengHei", "PMingLiU", "Microsoft YaHei UI", "Arial Unicode MS", "Arial" };
        else if (language == GameLanguage.English) names = new[] { "Segoe UI", "Arial", "Microsoft YaHei UI" };
        else if (language == GameLanguage.Korean) names = new[] { "Malgun Gothic", "Malgun Gothic Semilight", "Arial Unicode MS", "Arial" };
        else if (language == GameLanguage.Japanese) names = new[] { "Yu Gothic UI", "Yu Gothic", "Meiryo UI", "Meiryo", "Arial Unicode MS", "Arial" };
        else names = new[] { "Microsoft YaHei UI", "Microsoft YaHei", "SimHei", "Arial Unicode MS", "Arial" };
        // Unity builds a dynamic font from the first name in the list that is installed on the
        // machine. 28 is the base size the font is created at.
        Font font = Font.CreateDynamicFontFromOSFont(names, 28);
        // If no usable font object came back, Unity's built-in LegacyRuntime.ttf is used instead.
        if (!font) font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        // The result is cached, the fallback font included, so the OS font lookup runs once per
        // language until that font is destroyed.
        fonts[language] = font;
        return font;
    }
    /// <summary>
    /// Takes one of three paths. Chinese, null and empty input are returned unchanged. Traditional
    /// Chinese uses character conversion. Other languages use the table's two-pass placeholder
    /// replacement. Text that matches no key stays in Chinese, and digits and punctuation pass
    /// through, so a partly covered string comes out mixed.
    /// </summary>
    public static string Translate(string source) {
        EnsureLoaded();
        // The sources are already Simplified Chinese, so no work is needed for Chinese. Null and
        // "" return as they are for every language.
        if (current == GameLanguage.Chinese || string.IsNullOrEmpty(source)) return source;
        // Traditional Chinese never consults the table. A word needing a special traditional form
        // must be handled in ToTraditional, not by adding an entry.
        if (current == GameLanguage.TraditionalChinese) return ToTraditional(source);
        string value = source;
        // 先保护较长的中文词条，再替换其内部的短词，避免波次/区域名被局部替换。
        var replacements = new System.Collections.Generic.List<KeyValuePair<string, string>>();
        // Numbers the placeholders 0, 1, 2 and so on within this call. The count rises only for
        // keys actually found.
        int token = 0;
        // Pass one walks the keys longest first and swaps every occurrence of each key present for
        // a placeholder. Placeholders contain only two private-use marks and digits. So a shorter
        // key written with ordinary characters cannot match inside text a longer key has already
        // claimed, or across its edge.
        foreach (Entry pair in ordered) {
            // Ordinal comparison matches exact UTF-16 code units with no culture rules. The check
            // skips absent keys so they create no placeholder.
            if (value.IndexOf(pair.zh, StringComparison.Ordinal) >= 0) {
                string placeholder = "\uE000" + token++ + "\uE001";
                // Replace covers every occurrence, so text that repeats needs only one placeholder
                // and one recorded pair.
                value = value.Replace(pair.zh, placeholder);
                // The translation is recorded now but written in only during pass two, so later
                // keys never scan it. For example, the Japanese explosion text contains 点. Written
                // in directly, it would then be hit by the shorter key "点" and become "pt".
                replacements.Add(new KeyValuePair<string, string>(placeholder, pair.Get(current)));
            }
        }
        // Pass two swaps each placeholder back for its translation. Placeholders are unique within
        // the call, so the order of these swaps does not change the result. Each Replace scans the
        // whole string, so the cost grows with the number of matched keys times the text length.
        foreach (KeyValuePair<string, string> restored in replacements) value = value.Replace(restored.Key, restored.Value);
        return value;
    }
}
}
