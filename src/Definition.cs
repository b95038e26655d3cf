using System.Collections.Generic;
using System.Threading;

namespace mirilio
{
    /// <summary>
    /// ゲームに使う定義
    /// </summary>
    static class Definition
    {
        //ゲームタイトル　日本語・英語
        public const string GameTitle_JP = "GOGOころさん～リスナーさん救済の巻～";
        public const string GameTitle_EN = "GOGO KOROSAN - Save her listeners -";

        //終了確認メッセージ　日本語・英語
        public const string ExitMessage_JP = "ゲームを終了しますか？";
        public const string ExitMessage_EN = "Do you finish this game?";

        //日本語か
        public static bool IsJP;

        //1フレーム当たりのms数
        public const int FrameWait = 16;

        //ウィンドウ幅
        public const int ScreenWidth = 1280;

        //ウィンドウ高さ
        public const int ScreenHeight = 720;

        //アニメーションの数
        public const int AnimationFileTotal = 20;

        //影の距離
        public const float Shadow_Distance = 4f;

        /*以下はいじらないでくだされ*/
        public const float CameraConvertZ = 0.80165f;
        /// <summary>
        /// Float value of pi, so float math needs no cast from Math.PI.
        /// </summary>
        public const float PI = 3.1415927f;

        //ゲームタイトル
        public static string GameTitle = GameTitle_JP;

        //ゲームデータの入ったフォルダー
        public static string GameDataDir = System.Environment.CurrentDirectory + "/gamedata/";

        //終了確認メッセージ
        public static string ExitMessage = ExitMessage_JP;

        /// <summary>
        /// Map.csvに記載の面情報と相互するための辞書
        /// </summary>
        public static Dictionary<string, IdSurface> IdSurfaceLabel = new Dictionary<string, IdSurface>()
            {
                {  "front", IdSurface.front},
                {  "top", IdSurface.top},
                {  "bottom", IdSurface.bottom},
                {  "left", IdSurface.left},
                {  "right", IdSurface.right},
                {  "front_top", IdSurface.front_top }
            };

        /// <summary>
        /// Koronekuki_action.csvに記載のアクション名と相互するための辞書
        /// </summary>
        public static Dictionary<string, IdKoronesukiAction> IdKoronesukiLabel = new Dictionary<string, IdKoronesukiAction>()
            {
                {"normal", IdKoronesukiAction._0_a_stand},
                {"yari", IdKoronesukiAction._0_b_stand_yari},
                {"hon", IdKoronesukiAction._0_c_stand_hon},
                {"nyan", IdKoronesukiAction._0_d_stand_yan},
                {"yan", IdKoronesukiAction._0_e_stand_yan_bike}
            };

        /// <summary>
        /// マップの種類。Map.csvに記載のグラフの文字列に対応。
        /// </summary>
        public static Dictionary<string, IdMapGraph> IdMapGraphLabel = new Dictionary<string, IdMapGraph>();

        /// <summary>
        /// サウンド。Sound.csvに記載のサウンドの文字列に対応。
        /// </summary>
        public static Dictionary<string, IdSound> IdSoundLabel = new Dictionary<string, IdSound>();

        /// <summary>
        /// アイテム。アイテム名の文字列に対応。
        /// </summary>
        public static Dictionary<string, IdItem> IdItemLabel = new Dictionary<string, IdItem>();

        /// <summary>
        /// セリフ。セリフIDの文字列に対応。
        /// </summary>
        public static Dictionary<string, IdChat> IdChatLabel = new Dictionary<string, IdChat>();

        /// <summary>
        /// 言語の判定と、文字列から各IDを引く辞書の初期化
        /// </summary>
        public static void InitDefinition()
        {
            // Only the exact culture name "ja-JP" selects Japanese; any other culture, including
            // other Japanese variants, falls back to the English title and exit prompt.
            IsJP = Thread.CurrentThread.CurrentCulture.Name == "ja-JP";

            // GameTitle and ExitMessage start as the Japanese strings, so until InitDefinition
            // runs they show Japanese whatever the system language.
            if (IsJP)
            {
                GameTitle = GameTitle_JP;
                ExitMessage = ExitMessage_JP;
            }
            else
            {
                GameTitle = GameTitle_EN;
                ExitMessage = ExitMessage_EN;
            }

            // Keys are the enum member names, so the strings in Map.csv must match member spelling
            // and case exactly. Calling InitDefinition a second time throws, because
            // Dictionary.Add rejects a duplicate key.
            for (int i = 0; i < (int)IdMapGraph.length; i++)
            {
                // The cast from i relies on the enum having no explicit values, so that 0 through
                // length-1 are exactly the members; an assigned value would leave a gap or a wrong
                // key.
                IdMapGraphLabel.Add(((IdMapGraph)i).ToString(), (IdMapGraph)i);
            }

            // Same rule as the map table: item names are looked up by exact enum member name, and
            // the length member itself is never added.
            for (int i = 0; i < (int)IdItem.length; i++)
            {
                IdItemLabel.Add(((IdItem)i).ToString(), (IdItem)i);
            }

            // Chat IDs follow the same pattern; a new chat kind must be placed before length to
            // get a key.
            for (int i = 0; i < (int)IdChat.length; i++)
            {
                IdChatLabel.Add(((IdChat)i).ToString(), (IdChat)i);
            }

            // IdSound has a length_bgm member in the middle, so this loop also adds "length_bgm"
            // as a key; only the final length member is excluded.
            for (int i = 0; i < (int)IdSound.length; i++)
            {
                IdSoundLabel.Add(((IdSound)i).ToString(), (IdSound)i);
            }
        }

        /// <summary>
        /// キー入力の種類
        /// </summary>
        public enum IdKeyInput
        {
            //左キー
            left,

            //右キー
            right,

            //上キー
            up,

            //下キー
            down,

            //Zキー
            z,

            //Xキー
            x,

            //Cキー
            c,

            //Lshiftキー
            lshift,

            //Rshiftキー
            rshift,

            //ESCキー
            esc,

            //Rキー
            r,

            //Eキー
            e,

            //spaceキー
            space,

            //キーの種類
            length
        }

        /// <summary>
        /// 大まかなアクションのidのenum
        /// </summary>
        public enum IdBigAction
        {
            //停止
            stand,

            //走る
            run,

            //ジャンプ
            jump,

            //攻撃1
            attack0,

            //攻撃2
            attack1,

            //攻撃3
            attack2,

            //ダメージ
            damage,

            //ピンチ
            knockout
        }

        /// <summary>
        /// キャラクターの種類
        /// </summary>
        public enum IdChara
        {
            /// <summary>
            /// Member order fixes the integer values, so inserting a character shifts every later
            /// value and anything indexed by it.
            /// </summary>
            none,
            korosan,
            hosokoro,
            kedama,
            gorou,
            korosan_dark,
            koronesuki,
            koronesuki_dark,
            hosoinu,
            length
        }

        /// <summary>
        /// セリフIDの種類
        /// </summary>
        public enum IdChat
        {
            /// <summary>
            /// The order must stay contiguous from zero because InitDefinition builds the name
            /// lookup by casting 0..length-1.
            /// </summary>
            start,
            ouen,
            attack,
            nice,
            miss,
            damage,
            gekiha,
            enemy_attack,
            boss,
            item_food,
            item_yubi,
            other,
            end,
            length
        }

        /// <summary>
        /// ころさん全種類のgrpfileの配列
        /// </summary>
        public enum IdGraphInfoArray
        {
            //基礎
            korosan,

            //影
            korosan_dark,

            //ころねすき基礎
            koronesuki,

            //ころねすき影
            koronesuki_dark,

            //マップ用画像
            map,

            //エフェクト
            effect,

            //UI
            ui,

            //アイテム
            item,

            //敵① けだま
            kedama,

            //敵② ごろー
            gorou,

            //敵③ ほそ犬
            hosoinu,

            //グラフィックの数
            length
        }

        /// <summary>
        /// ころさん用アクションのidのenum
        /// </summary>
        public enum IdKorosanAction
        {
            //停止
            stand,

            //走る
            run,

            //ジャンプ
            jump,

            //攻撃1
            attack0,

            //攻撃2
            attack1,

            //攻撃3
            attack2,

            //骨折1
            bone0,

            //骨折2
            bone1,

            //ダメージ1
            damage0,

            //ダメージ2
            damage1,

            //撃破
            knockout,

            //かがみ1
            squat0,

            //かがみ2
            squat1,

            //千鳥足
            tree,

            //鍵を取る
            key,

            //お辞儀
            ojigi,

            //楽器に座る
            gakki,

            //ほそころ
            hosokoro
        }

        /// <summary>
        /// ころね基礎用アクションのidのenum
        /// </summary>
        public enum IdKoronesukiAction
        {
            //停止
            _0_a_stand,
            /// <summary>
            /// The IdKoronesukiLabel table maps the csv names to these stand members; "nyan" maps
            /// to _0_d_stand_yan and "yan" to _0_e_stand_yan_bike.
            /// </summary>
            _0_b_stand_yari,
            _0_c_stand_hon,
            _0_d_stand_yan,
            _0_e_stand_yan_bike,

            //走る
            _1_a_run,
            _1_b_run_yari,
            _1_c_run_hon,
            _1_e_run_yan_bike,

            //ジャンプ
            _2_a_jump,
            _2_b_jump_yari,
            _2_c_jump_hon,

            //攻撃1
            _3_a_attack_piki_midori,
            _3_b_attack_piki_aka,
            _3_c_attack_piki_momo,
            _3_d_attack_yari,
            _3_e_attack_hon,

            //ダメージ
            _4_a_damage,
            _4_b_damage_yari,
            _4_c_damage_hon,
            _4_d_damage_yan_bike,

            //撃破
            _5_a_knockout,
            _5_b_knockout_yari,
            _5_c_knockout_hon,
            _5_d_knockout_yan_bike,

            //変身
            _6_trapezoid
        }

        /// <summary>
        /// マップの種類
        /// </summary>
        public enum IdMapGraph
        {
            //家の外壁
            ie_gaikan,
            //家の扉
            ie_tobira,
            //家の窓A右
            mado_a,
            //家の窓B左
            mado_b,
            //家の窓C右
            mado_c,
            //家の窓D左
            mado_d,

            //他所の文化祭の部屋
            obj_gadoreru,
            //（家）箪笥
            obj_ie_mado,
            //（家）ソファ
            obj_ie_sofa,
            //（家）棚
            obj_ie_tana,
            //（家）机
            obj_ie_tsukue,

            //（文化祭）目隠し
            obj_jm_mekakushi_a,
            obj_jm_mekakushi_b,
            //（文化祭）ソファ
            obj_jm_sofa,
            //（文化祭）タンス
            obj_jm_tansu,
            //（文化祭）机
            obj_jm_tsukue_a,
            obj_jm_tsukue_b,
            //（文化祭）机　配置済み
            obj_jm_tsukue_set_a,
            obj_jm_tsukue_set_b,
            //（文化祭）機材置き
            obj_jm_tsukue_set_yagoo_0,
            obj_jm_tsukue_set_yagoo_1,

            //（屋外）草A
            obj_kusa_a,
            //（屋外）雪付き草A
            obj_kusa_a_yuki,
            //（屋外）草B
            obj_kusa_b,
            //（屋外）雪付き草B
            obj_kusa_b_yuki,
            //（屋外）柵
            obj_saku,
            //（屋外）木
            obj_tree,
            //（屋外）雪付き木
            obj_tree_yuki,
            //（屋外）天井非表示テンプレ（家）
            tenjyo_ie,
            //（屋外）天井非表示テンプレ文化祭）
            tenjyo_jm,
            //扉A
            tobira_a,
            //扉B
            tobira_b,
            //扉C
            tobira_c,

            //背景壁右（屋外）
            wall_bi_a,
            //背景壁正面（屋外）
            wall_bi_b,
            //背景壁正面（屋外 草原）
            wall_bi_g,
            //背景壁正面（屋外 紅葉）
            wall_bi_k,
            //背景壁正面（屋外 夜）
            wall_bi_m,
            //背景壁正面（屋外 崖）
            wall_bi_t,
            //壁（屋内 中） 
            wall_ie_naka,
            //壁（屋内 下）
            wall_ie_shita,
            //壁（屋内 上）
            wall_ie_ue,
            //壁（文化祭 中）
            wall_jm_naka,
            //壁（文化祭 下）
            wall_jm_shita,

            //屋内床（基本）絨毯
            yuka_ie_huroringu,
            //屋内床絨毯
            yuka_ie_jyutan,
            //文化祭床
            yuka_jm_tairu,
            //階段床
            yuka_jm_kaidan,
            //舗装された屋外床
            yuka_mati_douro,
            //草原床（基本）
            yuka_shizen_kusa,
            //土床
            yuka_shizen_tuti,
            //雪付き土床
            yuka_shizen_tuti_2,
            //極地撒き土床
            yuka_shizen_tuti_3,
            //雪原床
            yuka_shizen_yuki,
            //柵
            fence,
            //段ボールオブジェクト
            itm_danboru,
            //種類の長さ
            length
        }

        /// <summary>
        /// 傾斜の種類
        /// </summary>
        public enum IdSlope
        {
            /// <summary>
            /// No length member here, so this enum cannot be iterated the way InitDefinition
            /// iterates the others.
            /// </summary>
            flat,
            up,
            down
        }

        /// <summary>
        /// 描画面の種類
        /// </summary>
        public enum IdSurface
        {
            //表
            front,

            //上面
            top,

            //底面
            bottom,

            //左面
            left,

            //右面
            right,

            //表の天井
            front_top,

            //面の長さ
            length
        }

        /// <summary>
        /// BGM、SE含むゲームのサウンドの種類
        /// </summary>
        public enum IdSound
        {
            //OP曲
            op,

            //アクション曲
            action,

            //バトル曲
            battle,

            //ラスト曲
            clear,

            //サウンドを鳴らさない
            none,

            //BGMの数
            length_bgm,

            //メニュー移動
            menu_select,

            //メニュー決定
            menu_decide,

            //メニューキャンセル
            menu_cancel,

            //素振り1
            suburi0,

            //素振り2
            suburi1,

            //攻撃1
            attack0,

            //攻撃2
            attack1,

            //攻撃3
            attack2,

            //ダメージ
            damage,

            //骨折1
            bone0,

            //骨折2
            bone1,

            //ジャンプ1
            jump0,

            //ジャンプ2
            jump1,

            //ジャンプ3
            jump2,

            //足音1
            ground0,

            //足音2
            ground1,

            //地響き
            doshin,

            //ガード
            guard,

            //撃破
            knockout,

            //ころねすき撃破
            knockout_koronesuki,

            //変身
            change_koronesuki,

            //ボス撃破
            knockout_big,

            //食べ物
            item_food,

            //指
            item_yubi,

            //アイテム取得
            item_get,

            //キーボード
            keybord,

            //ギター
            gakki0,

            //ピアノ
            gakki1,

            //グラス
            glass,

            //シーン移行
            trans,

            //扉
            door,

            //サウンドの数
            length,

            //BGMの音量の見出し（ファイルなし）
            length_bgm_rate
        }

        /// <summary>
        /// UIの画像の種類
        /// </summary>
        public enum IdUIGraph
        {
            //キャラクターのHP背景
            life_frame,

            //キャラクターのYP背景
            life_num_frame,

            //HP表示用のグレー
            life_base,

            //HP表示用の赤
            life_add,

            //HP表示用の黄
            life_jumpjump,

            //HP表示用の緑
            life_guard,

            //YP表示用の赤
            life_num_yubi_no,

            //YP表示用の緑
            life_num_yubi,

            //YP表示用の数字
            life_num1_0,

            //ピンチキャラクターのHP背景
            life_frame_boss
        }

        /// <summary>
        /// メニューの画像の種類
        /// </summary>
        public enum IdMenuGraph
        {
            start,
            continue_0,
            exit,
            pause_0,
            pause_1
        }

        /// <summary>
        /// クリア画面の画像の種類
        /// </summary>
        public enum IdClearGraph
        {
            clear,
            clear_noerr,
            clear_help,
            clear_gameover,
            clear_time
        }

        /// <summary>
        /// ロード画面の画像の種類
        /// </summary>
        public enum IdLoadScreenGraph
        {
            moji,
            master_0,
            master_1
        }

        /// <summary>
        /// effect_gogo.txtの行。RunCharaが番号で読む2～8と13～16は使わない
        /// </summary>
        public enum IdEffectMapGraph
        {
            shadow,
            ball_mini,
            kemuri = 9
        }

        /// <summary>
        /// アイテムの種類
        /// </summary>
        public enum IdItem
        {
            //指
            yubi,

            //バナナチップ
            baga,

            //バナナ
            banana,

            //ボトルガム
            botoru,

            //ドリンク
            dorinku,

            //ギター
            gakki,

            //コーヒー
            kohi,

            //ポテト
            poteto,

            //ラーメン
            ramen,

            //ニオイヤシの実
            tree,

            //鍵
            tiki,

            //種類の長さ
            length
        }
    }
}
