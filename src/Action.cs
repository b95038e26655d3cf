/*
 * Runs a side-scrolling action game on DxLib from one class. The constructor loads every image and
 * sound while drawing a progress bar, then builds the first map behind the title menu, and Run
 * loops once per frame until the window closes. Each frame Run polls keyboard and pad into
 * is_key_input_array, handles the title and pause menus, then calls RunEvent, RunBlock,
 * RunGetItem, RunDamage, RunChara, RunAttack, RunItem, RunEffect and Draw in that order, flips the
 * screen and sleeps out the rest of a 16 ms budget. RunEvent scripts cutscenes and boss fights by
 * clearing and then setting entries of is_key_input_array, so it has to run before RunChara reads
 * them. LoadMap rebuilds all per-map state from a tab-separated map file and saves progress, and
 * SaveData and LoadData write and read one fixed binary record in savedata/save.dat.
 */
using DxLibDLL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static DxLibDLL.DX.VECTOR;

namespace mirilio
{
    using static DX;
    /// <summary>
    /// Every method below reads and writes the same instance fields (lists, flags, counters and the
    /// player in korosan), so the order of calls within a frame matters more than the arguments
    /// passed.
    /// </summary>
    class Action
    {
        /// <summary>
        /// Map loaded when next_map_filepath is null, which is a new game started from the title;
        /// LoadMap prefixes it with Definition.GameDataDir.
        /// </summary>
        const string start_mapfilename = "map/map_000.txt";

        /// <summary>
        /// Half of the 1280 x 720 screen. CentX * 2 and CentY * 2 give the full width and height
        /// used for screen-sized graphs, full-screen boxes and screen-to-world conversions.
        /// </summary>
        const int CentX = 640;
        const int CentY = 360;

        /// <summary>
        /// Number of the running scripted event. is_event_active treats any value above 0 as
        /// running and 0 as none, and RunEvent forces 999 once the player's life reaches 0.
        /// </summary>
        int id_event;
        /// <summary>
        /// Step within the current event's switch in RunEvent. A step advances it either directly
        /// or by setting event_frame, and it goes back to 0 whenever a new event starts.
        /// </summary>
        int id_event_status;
        /// <summary>
        /// When false, RunEvent clears every entry of is_key_input_array each frame before the
        /// event script sets the keys it wants, so the player cannot act during a cutscene while
        /// scripted presses still reach RunChara.
        /// </summary>
        bool is_allow_key_input;
        /// <summary>
        /// Frames left to wait before the next event step. While it is above 0, RunEvent only
        /// counts it down and returns; the frame that brings it to 0 increments id_event_status.
        /// </summary>
        float event_frame;

        /// <summary>
        /// Backing fields of the ability properties further down. They survive LoadMap, which
        /// copies them back through the properties so the HUD and the new player's jump count are
        /// rebuilt.
        /// </summary>
        bool _is_allow_jumpjump;
        bool _is_allow_guard;
        bool _is_allow_big;

        /// <summary>
        /// Incremented by RemoveKoronesukiDark for each koronesuki_dark removed, saved to disk and
        /// shown on the clear screen. help_counter_pre holds the value it had when the current map
        /// started, so a game over can roll the count back.
        /// </summary>
        float help_counter;
        float help_counter_pre;
        /// <summary>
        /// Counts frames whenever the clear screen is not showing, saturating at long.MaxValue.
        /// DrawCleared turns it into time assuming 16 ms per frame; event 999 keeps it across a
        /// game over and SaveData stores it.
        /// </summary>
        long play_frame_counter;
        /// <summary>
        /// Number of game overs, incremented by event 999; DrawCleared picks its headline picture
        /// by whether this is 0.
        /// </summary>
        int gameover_counter;
        /// <summary>
        /// is_cleared is set by the last step of event 40; it stops damage to the player and
        /// switches Run to the clear screen. is_cleared_flag comes from the save file and is
        /// written back OR'd with is_cleared.
        /// </summary>
        bool is_cleared;
        bool is_cleared_flag;

        /// <summary>
        /// is_guruguru makes Draw paint the rotating ring of circles; is_guruguru2 replaces the
        /// frame with a frozen grey screenshot with only guest drawn on top, and RunChara then
        /// updates only guest.
        /// </summary>
        bool is_guruguru;
        bool is_guruguru2;
        /// <summary>
        /// Backing field of is_guruguru_shot: true asks Draw to capture a fresh grey picture this
        /// frame, and Run clears it at the end of the same frame.
        /// </summary>
        bool _is_guruguru_shot;
        /// <summary>
        /// Countdown driving the ring's rotation, wrapped back to guruguru_frame_max once it drops
        /// below 0.
        /// </summary>
        float guruguru_frame;
        /// <summary>
        /// When true, SetCamera shifts its target by (6, 5) and pulls the camera three times
        /// farther back (z -15 instead of -5).
        /// </summary>
        bool is_kedama;
        /// <summary>
        /// is_keybord, is_ojigi and is_gakki each force the korosan player into a looping cutscene
        /// action in RunChara, replacing its stand action as well; they are tested in that order,
        /// so only the first one set takes effect.
        /// </summary>
        bool is_keybord;
        bool is_ojigi;
        bool is_gakki;
        /// <summary>
        /// Flips on every RunLoadScreen call so the load screen alternates between its two
        /// pictures.
        /// </summary>
        bool is_load_master_pattern;
        /// <summary>
        /// is_run_enable gates block, item, damage, attack and effect updates as well as animation;
        /// is_run_event_enable gates RunEvent. RunEvent clears is_run_enable once the knockout
        /// animation has finished, and event 1 clears it during the grey freeze.
        /// </summary>
        bool is_run_enable;
        bool is_run_event_enable;

        /// <summary>
        /// One screen-sized graph serves three uses: the old frame shown during the screen wipe,
        /// the frozen background behind the pause menu, and the grey frozen frame of is_guruguru2.
        /// </summary>
        int screenshot;
        /// <summary>
        /// Offscreen targets with alpha that RunSignalScreen draws the player and boss HUD into.
        /// Draw only copies them to the back buffer each frame, so the HUD is redrawn only when
        /// something on it changes.
        /// </summary>
        int signal_screen;
        int signal_boss_screen;
        /// <summary>
        /// Per-frame timing in milliseconds; wait_time ends up as the sleep needed to reach the 16
        /// ms frame.
        /// </summary>
        double wait_time;
        double screenflip_time;
        /// <summary>
        /// Set when an event loaded a new map inside RunEvent, telling Run to drop the rest of that
        /// frame's updates and drawing.
        /// </summary>
        bool is_next_map;
        /// <summary>
        /// Restart point for continue and game over. It is set from the map's player position, from
        /// event 200 areas and from the save file.
        /// </summary>
        VECTOR pos_stage_start;

        /// <summary>
        /// Progress units for the load bar. Each row of a character def counts 20 and each row of
        /// any other def counts 1; total_load is summed before any loading and current_load grows
        /// as LoadGraphInfo works through the same rows.
        /// </summary>
        float current_load;
        /// <summary>
        /// current_map_filename is the map now loaded; next_map_filepath comes from the map's next
        /// row or from the save file and is what the next LoadMap opens.
        /// </summary>
        string current_map_filename;
        string next_map_filepath;
        /// <summary>
        /// Player x at or beyond which Run loads the next map.
        /// </summary>
        float next_map_line;
        /// <summary>
        /// While is_allow_move_line is set, RunChara keeps korosan, kedama, gorou and korosan_dark
        /// characters between allow_move_line_0 and allow_move_line_1; events set these to wall in
        /// boss arenas.
        /// </summary>
        bool is_allow_move_line;
        float allow_move_line_0;
        float allow_move_line_1;
        /// <summary>
        /// current_load at the end of the previous RunLoadScreen call, the starting point of its
        /// bar animation.
        /// </summary>
        float current_load_pre;
        float total_load;
        /// <summary>
        /// Filled over the whole screen before anything else in Draw; set by the map's color row.
        /// </summary>
        uint background_color;

        /// <summary>
        /// is_camera_move_y comes from the map's camera_move_y row and selects a fixed vertical
        /// offset instead of the 3-unit banding in SetCamera. While is_camera_target_fixed is set,
        /// the camera follows camera_target_fixed_pos instead of the player.
        /// </summary>
        bool is_camera_move_y;
        bool is_camera_target_fixed;
        /// <summary>
        /// Last committed camera position and look-at point. SetCamera eases away from these and
        /// overwrites them only when called with is_refresh true.
        /// </summary>
        VECTOR camera_pos;
        VECTOR camera_target_pos;
        VECTOR camera_target_fixed_pos;
        /// <summary>
        /// Added to the camera target so an event can shift the view sideways; LoadMap resets it to
        /// zero.
        /// </summary>
        VECTOR camera_target_add;

        /// <summary>
        /// Animation tables built by LoadGraphInfo. In the character arrays the index is the action
        /// id handed to SetIdAction, and def rows starting with '_' leave null entries so later
        /// indices stay aligned.
        /// </summary>
        GraphInfo[] korosan_graph_info_array;
        GraphInfo[] korosan_dark_graph_info_array;
        GraphInfo[] koronesuki_graph_info_array;
        GraphInfo[] koronesuki_dark_graph_info_array;
        GraphInfo[] map_graph_info_array;
        GraphInfo[] effect_graph_info_array;
        GraphInfo[] ui_graph_info_array;
        GraphInfo[] item_graph_info_array;
        GraphInfo[] kedama_graph_info_array;
        GraphInfo[] gorou_graph_info_array;
        GraphInfo[] hosoinu_graph_info_array;

        /// <summary>
        /// DxLib graph handles loaded once by the constructor. The arrays are indexed by Definition
        /// enums or fixed positions, and chat_graph_array by chat category and then picture.
        /// </summary>
        int title_graph;
        int gameover_graph;
        int idou_graph;
        int[] load_graph_array;
        int[] menu_graph_array;
        int[] shiji_graph_array;
        int[] clear_graph_array;
        int[] clear_num_graph_array;
        int[][] chat_graph_array;
        /// <summary>
        /// Sound handles indexed by Definition.IdSound; PlaySound gives slots below 5 special
        /// handling.
        /// </summary>
        int[] sound_array;

        /// <summary>
        /// id_chat_0 is the current chat category (a Definition.IdChat value) and id_chat_1 the
        /// picture within it drawn at the bottom left. chat_frame counts down to the next random
        /// picture and chat_counter counts pictures left before RunChat falls back to a default
        /// category.
        /// </summary>
        int id_chat_0;
        int id_chat_1;
        float chat_counter;
        float chat_frame;
        /// <summary>
        /// Backing field of id_shiji, the hint panel picture (0 means none). shiji_frame counts
        /// down from shiji_frame_max and drives the panel's fade in Draw.
        /// </summary>
        int _id_shiji;
        float shiji_frame;

        /// <summary>
        /// The character the player controls. Events may replace it with a kedama, a hosokoro or a
        /// fresh korosan; most methods dereference it without a check, which holds once LoadMap has
        /// run.
        /// </summary>
        Chara korosan;
        /// <summary>
        /// guest and guest2 are extra characters created and driven by event scripts and run with
        /// the table matching their id_chara. boss is the boss being fought, also placed in
        /// koronesuki_dark_list so it can be hit; boss_reserve holds the boss built from the map's
        /// boss row until an event brings it in.
        /// </summary>
        Chara guest;
        Chara guest2;
        Chara boss;
        Chara boss_reserve;

        /// <summary>
        /// Highlighted entry, 0 to 2, of the title or pause menu.
        /// </summary>
        int id_menu;
        /// <summary>
        /// is_title and is_pause select which menu is shown. menu_scroll_frame counts down the
        /// 30-frame slide, and when it finishes Run flips the menu state; change_screen_frame
        /// counts down the screen wipe, during which input is not read.
        /// </summary>
        bool is_title;
        bool is_pause;
        bool is_continue;
        float menu_scroll_frame;
        float change_screen_frame;

        /// <summary>
        /// Turns on the mirrored boss HUD and its refresh.
        /// </summary>
        bool is_boss_signal;
        /// <summary>
        /// Values the HUD currently shows. RunSignalScreen moves each one unit toward the real
        /// value per call, so the gauges count instead of jumping.
        /// </summary>
        float life_counter_pre;
        float life_counter_boss_pre;
        /// <summary>
        /// Backing field of yubi_counter, the supply used by bone0 throws.
        /// </summary>
        float _yubi_counter;
        float yubi_counter_pre;

        /// <summary>
        /// Thirteen input slots, indexed like id_key_input_array and id_pad_input_array. The _pre
        /// copies hold last frame's values so a press is detected as true now and false before. The
        /// menu pair is copied from the gameplay pair only while menus may read input, so its edges
        /// are tracked separately.
        /// </summary>
        bool[] is_key_input_array = new bool[13];
        bool[] is_key_input_pre_array = new bool[13];
        bool[] is_menu_key_input_array = new bool[13];
        bool[] is_menu_key_input_pre_array = new bool[13];

        /// <summary>
        /// Keyboard key for each input slot: 0 to 3 directions, 4 attack and menu decide, 5 jump, 6
        /// guard, 7 and 8 the sub attack, 9 pause. Run reads them in this order, so reordering
        /// would change every slot index used in this class.
        /// </summary>
        int[] id_key_input_array = new int[]
        {
            KEY_INPUT_LEFT,
            KEY_INPUT_RIGHT,
            KEY_INPUT_UP,
            KEY_INPUT_DOWN,

            KEY_INPUT_Z,
            KEY_INPUT_X,
            KEY_INPUT_C,
            KEY_INPUT_LSHIFT,
            KEY_INPUT_RSHIFT,

            KEY_INPUT_ESCAPE,
            KEY_INPUT_R,

            KEY_INPUT_E,
            KEY_INPUT_SPACE
        };

        /// <summary>
        /// Joypad button bit for each slot, ORed with the keyboard in Run; -1 marks a slot with no
        /// pad button, which Run skips.
        /// </summary>
        int[] id_pad_input_array = new int[]
    {
        PAD_INPUT_LEFT,
        PAD_INPUT_RIGHT,
        PAD_INPUT_UP,
        PAD_INPUT_DOWN,

        PAD_INPUT_3,
        PAD_INPUT_1,
        PAD_INPUT_6,
        PAD_INPUT_4,
        -1,

        PAD_INPUT_8,
        -1,

        PAD_INPUT_2,
        -1
    };

        /// <summary>
        /// Frames for one full turn of the ring drawn while is_guruguru is set.
        /// </summary>
        float guruguru_frame_max = 2.0f * 60.0f;

        /// <summary>
        /// Started at the top of the constructor and stopped at its end; Run restarts it every
        /// frame to measure how long the frame took.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Fraction of the remaining distance the camera covers per Draw call; SetCamera uses a
        /// fifth of it for vertical motion.
        /// </summary>
        float camera_rate = 0.2f;
        /// <summary>
        /// Frames between random chat pictures; SetChat overwrites it for each category.
        /// </summary>
        float chat_frame_max = 30.0f;
        /// <summary>
        /// Full life of a hint panel, 300 frames; every assignment to id_shiji restarts it.
        /// </summary>
        float shiji_frame_max = 5.0f * 60.0f;

        /// <summary>
        /// koronesuki_list holds friendly koronesuki and koronesuki_dark_list everything the
        /// player's attacks can hit, bosses included. obj_list holds scenery split by z in Draw,
        /// block_list solid blocks, zblock_list blocks that are drawn but never passed to collision
        /// in this class, and ball_list the background particles.
        /// </summary>
        List<Chara> koronesuki_list = new List<Chara>();
        List<Chara> koronesuki_dark_list = new List<Chara>();
        List<Polygon> obj_list = new List<Polygon>();
        List<Block> block_list = new List<Block>();
        List<Block> zblock_list = new List<Block>();
        List<Polygon> ball_list = new List<Polygon>();

        /// <summary>
        /// attack_list holds the player's hit boxes and thrown bones, enemy_attack_list everything
        /// that can hurt the player. item_list holds items lying on the field, effect_list
        /// short-lived visual pieces, icon_list picked-up items flying to the HUD, and event_list
        /// event areas not yet triggered.
        /// </summary>
        List<Chara> attack_list = new List<Chara>();
        List<Chara> enemy_attack_list = new List<Chara>();
        List<Chara> item_list = new List<Chara>();
        List<Chara> effect_list = new List<Chara>();
        List<Icon> icon_list = new List<Icon>();
        List<EventProcess> event_list = new List<EventProcess>();

        /// <summary>
        /// Frames for the menu slide and for the screen wipe.
        /// </summary>
        float menu_scroll_frame_max = 30.0f;
        float change_screen_frame_max = 60.0f;

        /// <summary>
        /// Loading happens in two passes: every def file is parsed first to size the progress bar,
        /// then images and sounds are requested with DxLib's asynchronous loading while
        /// RunLoadScreen animates the bar. The graph arrays must exist before LoadMap creates
        /// characters, and LoadMap's SetCamera must run before Polygon.camera_radius is computed at
        /// the end.
        /// </summary>
        public Action()
        {
            stopwatch.Start();

            // Loaded before asynchronous mode is switched on, so the load screen pictures are
            // ready when RunLoadScreen first draws them.
            load_graph_array = new int[]
            {
            DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/load/moji_0.png"),
            DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/load/master_0.png"),
            DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/load/master_1.png")
            };

            // Target for Screenshot, sized to the whole screen.
            screenshot = DxLibDLL.DX.MakeGraph(CentX * 2, CentY * 2);

            // Created with an alpha channel so the empty parts of the HUD let the game show
            // through when Draw copies them.
            signal_screen = DxLibDLL.DX.MakeScreen(250, 355, TRUE);
            signal_boss_screen = DxLibDLL.DX.MakeScreen(250, 150, TRUE);

            // One row per animation def: file name, format ('c' for the per-action character
            // format, anything else for the simple format) and '1' to load it. The row index is
            // handed to LoadGraphInfo as the array id, so the row order must match
            // Definition.IdGraphInfoArray.
            string[,] file_dir_type_array = new string[,]
            {
                { "korosan_gogo.txt", "c", "1" },
                { "korosan_dark.txt", "c", "1" },
                { "koronesuki_gogo.txt", "c", "1" },
                { "koronesuki_dark.txt", "c", "1" },
                { "map_gogo.txt", "", "1" },
                { "effect_gogo.txt", "", "1" },
                { "ui_gogo.txt", "", "1" },
                { "item_gogo.txt", "", "1" },
                { "kedama_gogo.txt", "c", "1" },
                { "gorou_gogo.txt", "c", "1" },
                { "hosoinu_gogo.txt", "c", "1" }
            };

            // Parsed rows of each def, kept so the second pass loads without reading the files
            // again.
            string[][][] def_graph_array = new string[file_dir_type_array.GetLength(0)][][];

            total_load = 0.0f;
            current_load = 0.0f;

            // The first pass only sums the bar's total. Example: a 'c' def with 18 rows adds 360
            // and a simple def with 40 rows adds 40, exactly what LoadGraphInfo later adds to
            // current_load row by row, so the bar ends full.
            for (int i = 0; i < file_dir_type_array.GetLength(0); i++)
            {
                def_graph_array[i] = LoadTSV(Definition.GameDataDir + @"def/" + file_dir_type_array[i, 0]);

                if (file_dir_type_array[i, 1] == "c")
                {
                    total_load += def_graph_array[i].GetLength(0) * 20;
                }
                else
                {
                    total_load += def_graph_array[i].GetLength(0);
                }
            }

            // 非同期読み込み設定にする
            DxLibDLL.DX.SetUseASyncLoadFlag(TRUE);

            // The chat list is read line by line here instead of through LoadTSV, so no '#'
            // filtering happens; each line holds a picture name and a category label separated by
            // a tab.
            int fhdl = DxLibDLL.DX.FileRead_open(Definition.GameDataDir + @"def/chat_gogo.txt");

            List<String> readlist = new List<string>();
            // 汎用一時読み込みのための変数
            StringBuilder strbuilder = new StringBuilder(256);

            // Each FileRead_gets call reads one line of at most the builder's 256-character
            // capacity.
            while (DxLibDLL.DX.FileRead_eof(fhdl) == FALSE)
            {
                DxLibDLL.DX.FileRead_gets(strbuilder, strbuilder.Capacity, fhdl);
                readlist.Add(strbuilder.ToString());
            }
            DxLibDLL.DX.FileRead_close(fhdl);

            // One bucket per chat category; Definition.IdChatLabel must map every label in the
            // file to an index below 13.
            List<int>[] chat_graph_list = new List<int>[13];

            for (int i = 0; i < chat_graph_list.Length; i++)
            {
                chat_graph_list[i] = new List<int>();
            }

            for (int i = 0; i < readlist.Count; i++)
            {
                string[] wk = readlist[i].Split('\t');
                // Pictures keep file order inside their category, and id_chat_1 indexes that
                // order.
                chat_graph_list[(int)Definition.IdChatLabel[wk[1]]].Add(
                    DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/chat/" + wk[0] + ".png"));
            }

            // Flattened into chat_graph_array[category][picture] for RunChat and Draw.
            chat_graph_array = new int[chat_graph_list.Length][];

            for (int i = 0; i < chat_graph_list.Length; i++)
            {
                chat_graph_array[i] = chat_graph_list[i].ToArray();
            }

            // Order must match Definition.IdMenuGraph, which DrawMenu uses as the index.
            menu_graph_array = new int[]
            {
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/start.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/continue.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/exit.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/pause_0.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/pause_1.png")
            };

            // Element 0 is the panel picture drawn whenever a hint shows; elements 1 to 8 are the
            // hints selected by id_shiji.
            shiji_graph_array = new int[]
            {
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shijiemon.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_0.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_1.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_2.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_3.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_4.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_5.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_6.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/shiji/shiji_7.png")
            };

            title_graph = DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/title.png");
            gameover_graph = DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/gameover.png");

            // Order must match Definition.IdClearGraph, which DrawCleared uses as the index.
            clear_graph_array = new int[]
            {
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/clear/clear_0.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/clear/clear_1.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/clear/clear_help.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/clear/clear_continue.png"),
                DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/clear/clear_time.png")
            };

            clear_num_graph_array = new int[11];
            // Cuts clear_num.png into 11 cells of 30 x 25 pixels laid out 11 across and 1 down.
            // DrawCleared uses cells 0 to 9 for digit values and cell 10 between time fields.
            DxLibDLL.DX.LoadDivGraph(Definition.GameDataDir + @"image/clear/clear_num.png", 11, 11, 1, 30, 25, clear_num_graph_array);

            // One slot per Definition.IdSound value below 37; PlaySound ignores higher ids.
            sound_array = new int[37];

            idou_graph = DxLibDLL.DX.LoadGraph(Definition.GameDataDir + @"image/other/idou.png");

            // 音関連の読み込み

            string[][] sound_labels = LoadTSV(Definition.GameDataDir + @"def/sound_gogo.txt");
            // Reads the first 37 rows of sound_gogo.txt, each a label, a file name and a volume,
            // so the def needs at least 37 rows. Rows whose label maps to length_bgm, none or
            // length_bgm_rate load nothing and leave their slot at 0.
            for (int i = 0; i < sound_array.Length; i++)
            {
                Definition.IdSound ids = Definition.IdSoundLabel[sound_labels[i][0]];
                if (ids != Definition.IdSound.length_bgm && ids != Definition.IdSound.none && ids != Definition.IdSound.length_bgm_rate)
                {
                    int id = DxLibDLL.DX.LoadSoundMem(Definition.GameDataDir + @"sound/" + sound_labels[i][1]);
                    // The slot comes from the label, not from the row number, so rows may appear
                    // in any order.
                    sound_array[(int)ids] = id;
                    // Volume comes from the third column of the row.
                    DxLibDLL.DX.ChangeVolumeSoundMem(int.Parse(sound_labels[i][2]), id);
                }
            }

            // Second pass: every def flagged '1' becomes a GraphInfo array, and after each file
            // RunLoadScreen animates the bar up to the new current_load.
            for (int i = 0; i < file_dir_type_array.GetLength(0); i++)
            {
                if (file_dir_type_array[i, 2] == "1")
                {
                    LoadGraphInfo(def_graph_array[i], Definition.GameDataDir + @"" + file_dir_type_array[i, 0], file_dir_type_array[i, 1], i);
                }

                RunLoadScreen();
            }

            // Back to synchronous loading for any load call made from here on.
            DxLibDLL.DX.SetUseASyncLoadFlag(FALSE);

            // One shadow graph shared by every Chara through a static field, set here before
            // LoadMap creates the first characters.
            Chara.shadow_graphinfo = effect_graph_info_array[(int)Definition.IdEffectMapGraph.shadow];

            // Makes LoadMap take its title branch: a new game with 50 life, no continue, and
            // id_menu preselected to continue when a save file exists.
            is_title = true;

            // Builds the first map, which then runs behind the title menu.
            LoadMap();

            // Draws the player HUD once so signal_screen already holds a picture on the first
            // frame.
            RunSignalScreen(true);

            // World distance from the screen centre, which SetCamera in LoadMap has just stored,
            // to the bottom-right corner at the same depth value, kept in a static for every
            // Polygon. It depends on LoadMap having set up the camera first.
            Polygon.camera_radius = VSize(
                VSub(ConvScreenPosToWorldPos(VGet(CentX * 2, CentY * 2, 0.80165f)), Polygon.camera_center_pos)
                );
            //ゲンメツエフェクト追加
            for (int i = 0; i < 20; i++)
            {
                // Random screen point converted to world space at the same depth value SetCamera
                // and RunEffect use.
                VECTOR wk = VGet(GetRand(CentX * 2), GetRand(CentY * 2), 0.80165f);
                wk = ConvScreenPosToWorldPos(wk);
                // GetRand(3000) returns 0 to 3000, so the depth shift ranges from -2.0 to +1.0
                // units.
                wk.z += (GetRand(3000) - 2000) / 1000.0f;
                // Square size between 0.05 and 0.10 world units.
                float wk2 = (GetRand(50) + 50) / 1000.0f;
                Polygon polygon_wk
                    = new Polygon(wk, VGet(wk2, wk2, 0.0f), effect_graph_info_array[(int)Definition.IdEffectMapGraph.ball_mini], false, Definition.IdSurface.front, Definition.IdSlope.flat, false);

                // Lifetime of 60 to 180 frames. Starting each particle at a random age spreads
                // their respawns over time instead of renewing all 20 at once.
                polygon_wk.auto_exist_frame_max = GetRand(120) + 1.0f * 60;
                polygon_wk.auto_exist_frame = GetRand((int)polygon_wk.auto_exist_frame_max);
                // Drifts upward 0.001 to 0.002 units per frame; RunEffect moves, fades and
                // respawns these particles.
                polygon_wk.auto_speed.y = (GetRand(10) + 10) / 10000.0f;
                ball_list.Add(polygon_wk);
            }

            stopwatch.Stop();

            // Captures the last load-screen frame and starts the 60-frame wipe that Run then plays
            // over the title.
            DrawChangeScreen(true);
            DxLibDLL.DX.ScreenFlip();
        }

        /// <summary>
        /// Moves one attack by its auto_speed. Player and boss attacks age while they are melee hit
        /// boxes, which the damage passes compare with auto_exist_frame_max, and bone0 throws are
        /// tested against blocks and spun. Non-boss enemy projectiles fall and collide with blocks,
        /// and RunDamageKorosan removes them once grounded. Collision here uses the whole
        /// block_list field, not the camera-filtered copy.
        /// </summary>
        void RunAttack(Chara attack)
        {
            // The owner picks the branch: attacks of the player or of a boss here, thrown enemy
            // projectiles below.
            if (attack.is_boss || !attack.is_enemy)
            {
                attack.pos = VAdd(attack.pos, attack.auto_speed);

                switch ((Definition.IdKorosanAction)attack.id_action)
                {
                    // Melee hit boxes only age here; with auto_exist_frame_max 10 set at spawn
                    // they last 10 frames.
                    case Definition.IdKorosanAction.attack0:
                    case Definition.IdKorosanAction.attack1:
                    case Definition.IdKorosanAction.attack2:
                    case Definition.IdKorosanAction.squat1:
                        attack.auto_exist_frame++;
                        break;
                    // Every block tests the bone, and the bone turns by auto_rotate, ±0.1 radians
                    // per frame as set at spawn.
                    case Definition.IdKorosanAction.bone0:
                        foreach (Block b in block_list)
                        {
                            b.Detect(attack);
                        }
                        attack.rotate += attack.auto_rotate;
                        break;
                }
            }
            else
            {
                attack.pos = VAdd(attack.pos, attack.auto_speed);
                // Only projectiles with gravity fall; those spawned by koronesuki call Jump at
                // creation, so they start with upward speed before falling.
                if (attack.is_gravity)
                {
                    attack.Air();
                    foreach (Block b in block_list)
                    {
                        b.Detect(attack);
                    }
                }
            }
        }

        /// <summary>
        /// Advances every live attack of both sides once per frame. Run calls it after RunChara, so
        /// attacks spawned this frame already move on the same frame.
        /// </summary>
        void RunAttack(ref List<Block> block_list)
        {
            foreach (Chara attack in attack_list)
            {
                RunAttack(attack);
            }
            foreach (Chara attack in enemy_attack_list)
            {
                RunAttack(attack);
            }
        }

        /// <summary>
        /// Moves blocks that have a move pattern. Run passes only blocks near the camera, so a
        /// moving block pauses while off screen and resumes where it stopped. Pattern 1 rises and
        /// sinks on a timed cycle, pattern 2 swings sideways, and any other pattern stays still.
        /// </summary>
        public void RunBlock(ref List<Block> block_list)
        {
            foreach (Block block in block_list)
            {
                // Refreshed every frame, so a block that stands still this frame moves its riders
                // by nothing.
                block.pos_pre = block.pos;
                switch (block.id_move_pattern)
                {
                    // Pattern 1 cycles id_auto_move_status: 1 rises, 2 waits 90 frames at the top,
                    // 3 sinks, 0 waits 90 frames at the bottom. At the 0.01 speed LoadMap sets,
                    // rising 3.5 units takes about 350 frames and sinking back to within 0.2 about
                    // 330.
                    case 1:
                        switch (block.id_auto_move_status)
                        {
                            case 1:
                                // Rises while within 3.5 units of pos_init; Math.Abs makes the
                                // speed point upward whatever its current sign is.
                                if (VSize(VSub(block.pos, block.pos_init)) <= 3.5f)
                                {
                                    block.auto_speed.y = 1.0f * Math.Abs(block.auto_speed.y);
                                    block.pos = VAdd(block.pos, block.auto_speed);
                                }
                                else
                                {
                                    // Past 3.5 units: stop and hold for 90 frames.
                                    block.id_auto_move_status = 2;
                                    block.auto_move_timer = 90.0f;
                                }
                                break;
                            case 2:
                                block.auto_move_timer--;
                                if (block.auto_move_timer <= 0)
                                {
                                    block.id_auto_move_status = 3;
                                }
                                break;
                            case 3:
                                // Sinks while 0.2 units or more from pos_init, so each cycle ends
                                // just under 0.2 above the start rather than exactly on it.
                                if (VSize(VSub(block.pos, block.pos_init)) >= 0.2f)
                                {
                                    block.auto_speed.y = -1.0f * Math.Abs(block.auto_speed.y);
                                    block.pos = VAdd(block.pos, block.auto_speed);
                                }
                                else
                                {
                                    block.id_auto_move_status = 0;
                                    block.auto_move_timer = 90.0f;
                                }
                                break;
                            // Status 0 and any status without a case count the timer down before
                            // rising again; a block starting at status 0 first waits out whatever
                            // auto_move_timer it was created with.
                            default:
                                block.auto_move_timer--;
                                if (block.auto_move_timer <= 0)
                                {
                                    block.id_auto_move_status = 1;
                                }
                                break;
                        }
                        break;
                    case 2:
                        // Pattern 2 reverses its x speed as soon as the block is more than 2 units
                        // from its start and still takes this frame's step, which brings it back
                        // inside. At speed 0.01 one sweep from 2 units right to 2 units left takes
                        // about 400 frames.
                        if (VSize(VSub(block.pos, block.pos_init)) > 2.0f)
                        {
                            block.auto_speed.x *= -1.0f;
                        }
                        block.pos = VAdd(block.pos, block.auto_speed);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Advances one character for a frame. When IsAllowAction reports it free, intent flags and
        /// an action id are chosen, from keys for the player or from id_pattern_action and
        /// id_action_status scripts for others, and applied through Move, Attack, Guard and Jump.
        /// Gravity, block collision, landing feedback, the knockout pose, the final SetIdAction and
        /// host.Run then happen every frame, after which projectiles are spawned on fixed attack
        /// frames and the arena lines are enforced.
        /// </summary>
        void RunChara(Chara host, GraphInfo[] graph_info_array, ref List<Block> block_list)
        {
            // Action ids for this frame start from the current action and the character's initial
            // stand action; -1 marks an action the branches below leave undefined.
            int id_action = host.id_action;
            int id_action_stand = host.id_action_init;
            int id_action_walk = -1;
            int id_action_jump = -1;
            int id_action_attack0 = -1;
            int id_action_attack1 = -1;
            int id_action_attack2 = -1;
            // Speed multiplier passed to Move; 0 turns the character without moving it.
            float move_rate = 1.0f;
            bool is_right = host.is_right;
            bool is_move = false;
            bool is_attack = false;
            bool is_sub_attack = false;
            bool is_jump = false;
            bool is_squat = false;
            bool is_guard = false;
            bool is_knockout = false;
            // True when a korosan or korosan_dark is grounded, has is_head set and is already
            // squatting. The squat is then held: jumps, guards and sub attacks are blocked and
            // walking becomes squat walking.
            bool is_force_squat;

            if (host.id_chara == Definition.IdChara.korosan || host.id_chara == Definition.IdChara.korosan_dark)
            {
                is_force_squat = host.is_head && host.is_ground &&
                    (id_action == (int)Definition.IdKorosanAction.squat0 || id_action == (int)Definition.IdKorosanAction.squat1);
            }
            else
            {
                is_force_squat = false;
            }

            // New decisions are made only while the character is free; while it is busy, only the
            // physics and animation further down run.
            if (host.IsAllowAction)
            {
                switch (host.id_chara)
                {
                    case Definition.IdChara.koronesuki:
                    case Definition.IdChara.koronesuki_dark:
                        // Stand, walk and jump action ids for each koronesuki look; the bike look
                        // reuses action 4 for both stand and jump.
                        switch ((Definition.IdKoronesukiAction)host.id_action_init)
                        {
                            case Definition.IdKoronesukiAction._0_a_stand:
                                id_action_stand = 0;
                                id_action_walk = 5;
                                id_action_jump = 9;
                                break;
                            case Definition.IdKoronesukiAction._0_b_stand_yari:
                                id_action_stand = 1;
                                id_action_walk = 6;
                                id_action_jump = 10;
                                break;
                            case Definition.IdKoronesukiAction._0_c_stand_hon:
                                id_action_stand = 2;
                                id_action_walk = 7;
                                id_action_jump = 11;
                                break;
                            case Definition.IdKoronesukiAction._0_e_stand_yan_bike:
                                id_action_stand = 4;
                                id_action_walk = 8;
                                id_action_jump = 4;
                                break;
                        }

                        // koronesuki_dark scripts, chosen by id_pattern_action. Most steps set
                        // auto_action_frame_max and id_action_status and hand control back to the
                        // character; this code is reached again the next time IsAllowAction is
                        // true.
                        if (host.id_chara == Definition.IdChara.koronesuki_dark)
                        {
                            switch (host.id_pattern_action)
                            {
                                // Pattern 1 alternates a stand, with auto_action_frame_max 60, and
                                // sub attack 12; the projectile for it is spawned further down
                                // when attack_frame reaches 15.
                                case 1:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = 12;
                                            is_sub_attack = true;
                                            host.id_action_status = 0;
                                            host.attack_counter = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 60.0f;
                                            host.id_action_status = 1;
                                            break;
                                    }
                                    break;
                                // Pattern 2 alternates a stand, with auto_action_frame_max 120,
                                // and a jump.
                                case 2:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = id_action_jump;
                                            is_jump = true;
                                            host.id_action_status = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 120.0f;
                                            host.id_action_status = 1;
                                            break;
                                    }
                                    break;
                                // Pattern 3 patrols: status 1 walks in the facing direction until
                                // 3 units from pos_init, then turns right on the spot; status 2
                                // stands; status 3 walks right while left of pos_init, then turns
                                // left; status 0 stands before starting over.
                                case 3:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            if (VSize(VSub(host.pos, host.pos_init)) < 3.0f)
                                            {
                                                id_action = id_action_walk;
                                                is_move = true;
                                            }
                                            else
                                            {
                                                // is_move with move_rate 0 sends Move a turn without
                                                // a step, so only the facing changes.
                                                is_right = true;
                                                is_move = true;
                                                move_rate = 0.0f;
                                                host.id_action_status = 2;
                                            }
                                            break;
                                        case 2:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 120.0f;
                                            host.id_action_status = 3;
                                            break;
                                        case 3:
                                            if (host.x - host.pos_init.x < 0)
                                            {
                                                id_action = id_action_walk;
                                                is_move = true;
                                            }
                                            else
                                            {
                                                is_right = false;
                                                is_move = true;
                                                move_rate = 0.0f;
                                                host.id_action_status = 0;
                                            }
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 120.0f;
                                            host.id_action_status = 1;
                                            break;
                                    }
                                    break;
                                // Pattern 4 uses sub attack 16; when its attack_frame reaches 14
                                // two projectiles are thrown, one each way.
                                case 4:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = 16;
                                            is_sub_attack = true;
                                            host.id_action_status = 0;
                                            host.attack_counter = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 60.0f;
                                            host.id_action_status = 1;
                                            break;
                                    }
                                    break;
                                // Pattern 5 walks right forever at full speed; pattern 8 does the
                                // same at half speed.
                                case 5:
                                    id_action = id_action_walk;
                                    is_move = true;
                                    is_right = true;
                                    break;
                                // Pattern 6 is pattern 1 except that the character turns to face
                                // right before every attack.
                                case 6:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = 12;
                                            is_sub_attack = true;
                                            host.id_action_status = 0;
                                            host.attack_counter = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 60.0f;
                                            host.id_action_status = 1;
                                            is_right = true;
                                            // Move with rate 0 only turns the character right
                                            // without stepping.
                                            host.Move(is_right, 0.0f);
                                            break;
                                    }
                                    break;
                                // Pattern 7 mirrors pattern 3: after 3 units it turns left, walks
                                // left while right of pos_init, then turns right.
                                case 7:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            if (VSize(VSub(host.pos, host.pos_init)) < 3.0f)
                                            {
                                                id_action = id_action_walk;
                                                is_move = true;
                                            }
                                            else
                                            {
                                                is_right = false;
                                                is_move = true;
                                                move_rate = 0.0f;
                                                host.id_action_status = 2;
                                            }
                                            break;
                                        case 2:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 120.0f;
                                            host.id_action_status = 3;
                                            break;
                                        case 3:
                                            if (host.x - host.pos_init.x > 0)
                                            {
                                                id_action = id_action_walk;
                                                is_move = true;
                                            }
                                            else
                                            {
                                                is_right = true;
                                                is_move = true;
                                                move_rate = 0.0f;
                                                host.id_action_status = 0;
                                            }
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 120.0f;
                                            host.id_action_status = 1;
                                            is_right = true;
                                            host.Move(is_right, 0.0f);
                                            break;
                                    }
                                    break;
                                case 8:
                                    id_action = id_action_walk;
                                    is_move = true;
                                    is_right = true;
                                    move_rate = 0.5f;
                                    break;
                            }
                        }
                        else
                        {
                            // Friendly koronesuki use the same step scheme but attack with action
                            // 14 instead of 12.
                            switch (host.id_pattern_action)
                            {
                                case 1:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = 14;
                                            is_sub_attack = true;
                                            host.id_action_status = 0;
                                            host.attack_counter = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 60.0f;
                                            host.id_action_status = 1;
                                            break;
                                    }
                                    break;
                                case 4:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = 16;
                                            is_sub_attack = true;
                                            host.id_action_status = 0;
                                            host.attack_counter = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 60.0f;
                                            host.id_action_status = 1;
                                            break;
                                    }
                                    break;
                                case 6:
                                    switch (host.id_action_status)
                                    {
                                        case 1:
                                            id_action = 14;
                                            is_sub_attack = true;
                                            host.id_action_status = 0;
                                            host.attack_counter = 0;
                                            break;
                                        default:
                                            id_action = id_action_stand;
                                            host.auto_action_frame_max = 60.0f;
                                            host.id_action_status = 1;
                                            is_right = true;
                                            host.Move(is_right, 0.0f);
                                            break;
                                    }
                                    break;
                                // Pattern 99 jumps at random: GetRand(1000) returns 0 to 1000 and
                                // only 996 to 1000 pass, about one frame in 200.
                                case 99:
                                    if (GetRand(1000) > 995)
                                    {
                                        is_jump = true;
                                        id_action = id_action_jump;
                                    }
                                    break;
                            }
                        }
                        break;

                    case Definition.IdChara.korosan:
                    case Definition.IdChara.hosokoro:
                    case Definition.IdChara.kedama:
                    case Definition.IdChara.gorou:
                    case Definition.IdChara.korosan_dark:
                        {
                            // hosokoro counts as a korosan type for input but uses action 17 for
                            // stand, walk and jump, and every attack and guard branch below
                            // excludes it.
                            bool is_korosan_type = host.id_chara == Definition.IdChara.korosan || host.id_chara == Definition.IdChara.korosan_dark || host.id_chara == Definition.IdChara.hosokoro;
                            bool is_hosokoro = host.id_chara == Definition.IdChara.hosokoro;

                            if (is_korosan_type)
                            {
                                if (is_hosokoro)
                                {
                                    id_action_stand = 17;
                                    id_action_walk = 17;
                                    id_action_jump = 17;
                                }
                                else
                                {
                                    id_action_stand = 0;
                                    id_action_walk = 1;
                                    id_action_jump = 2;
                                }
                                // All five characters share action ids 3, 4 and 5 for the three
                                // combo hits.
                                id_action_attack0 = 3;
                                id_action_attack1 = 4;
                                id_action_attack2 = 5;
                            }
                            else
                            {
                                id_action_stand = 0;
                                id_action_walk = 1;
                                id_action_jump = 2;
                                id_action_attack0 = 3;
                                id_action_attack1 = 4;
                                id_action_attack2 = 5;
                            }

                            // Player-controlled characters read is_key_input_array; RunEvent may
                            // have rewritten it earlier in the same frame to drive a cutscene.
                            if (host.id_chara == Definition.IdChara.korosan || host.id_chara == Definition.IdChara.kedama || host.id_chara == Definition.IdChara.hosokoro)
                            {
                                // Knockout is read from the korosan field, the current player,
                                // which is the host whenever this branch runs for the player.
                                if (korosan.life <= 0)
                                {
                                    is_knockout = true;
                                }

                                // Input priority: guard, then attack, then sub attack, then
                                // walking, then a held squat, so only one of these wins per frame.
                                // Guard needs the guard ability, a fresh press of slot 6 and a
                                // korosan type that is not hosokoro.
                                if (is_allow_guard && is_key_input_array[6] && !is_key_input_pre_array[6] && is_korosan_type && !is_hosokoro)
                                {
                                    is_guard = true;
                                    id_action = 13;
                                }
                                else if (is_key_input_array[4] && !is_key_input_pre_array[4] && !is_hosokoro)
                                {
                                    // Attack on a fresh press of slot 4. Holding down, or a held
                                    // squat, gives squat1. Otherwise a press while
                                    // attack_next_frame is still running continues the combo:
                                    // counter 1 gives attack1, counter 2 gives attack2 and resets
                                    // to 0, so a fourth press starts again at attack0. Every hit
                                    // refills the window to attack_next_frame_max.
                                    is_attack = true;
                                    if ((is_key_input_array[3] || is_force_squat) && is_korosan_type)
                                    {
                                        id_action = (int)Definition.IdKorosanAction.squat1;
                                    }
                                    else if (host.attack_next_frame > 0 && host.attack_counter > 0)
                                    {
                                        switch (host.attack_counter)
                                        {
                                            case 1:
                                                id_action = id_action_attack1;
                                                host.attack_counter = 2;
                                                break;
                                            case 2:
                                                id_action = id_action_attack2;
                                                host.attack_counter = 0;
                                                break;
                                        }
                                        host.attack_next_frame = host.attack_next_frame_max;
                                    }
                                    else
                                    {
                                        id_action = id_action_attack0;
                                        host.attack_counter = 1;
                                        host.attack_next_frame = host.attack_next_frame_max;
                                    }
                                }
                                else if (((is_key_input_array[7] && !is_key_input_pre_array[7]) || (is_key_input_array[8] && !is_key_input_pre_array[8])) && !is_force_squat && is_korosan_type && !is_hosokoro)
                                {
                                    // Sub attack on a fresh press of either shift. With
                                    // yubi_counter above 0 it is bone0, whose bone is spawned and
                                    // paid for further down; with none left it plays action 7 and
                                    // a sound but throws nothing.
                                    is_sub_attack = true;
                                    if (yubi_counter > 0)
                                    {
                                        id_action = (int)Definition.IdKorosanAction.bone0;
                                        host.attack_counter = 0;
                                    }
                                    else
                                    {
                                        id_action = 7;
                                        PlaySound(Definition.IdSound.bone1);
                                    }
                                }
                                else if (is_key_input_array[0] || is_key_input_array[1])
                                {
                                    // Walking. If both directions are held, right wins because
                                    // is_right takes slot 1. Holding attack on this and the
                                    // previous frame raises speed to 1.25, except for hosokoro.
                                    is_move = true;
                                    is_right = is_key_input_array[1];
                                    if (is_key_input_array[4] && is_key_input_pre_array[4])
                                    {
                                        if (host.id_chara == Definition.IdChara.hosokoro)
                                        {
                                            move_rate = 1.0f;
                                        }
                                        else
                                        {
                                            move_rate = 1.25f;
                                        }
                                    }
                                    else
                                    {
                                        move_rate = 1.0f;
                                    }

                                    // A held squat turns walking into squat0 while still moving.
                                    if (is_force_squat && is_korosan_type && !is_hosokoro)
                                    {
                                        id_action = (int)Definition.IdKorosanAction.squat0;
                                    }
                                    else
                                    {
                                        id_action = id_action_walk;
                                    }
                                }
                                else if (is_force_squat && is_korosan_type && !is_hosokoro)
                                {
                                    // Not walking while the squat is held: stay in squat0.
                                    is_squat = true;
                                    id_action = (int)Definition.IdKorosanAction.squat0;
                                }

                                // Jump and squat are considered only when no attack, sub attack,
                                // guard or held squat was chosen; a fresh press of slot 5 jumps
                                // and holding down squats.
                                if (!(is_attack || is_sub_attack || is_guard || is_force_squat))
                                {
                                    if (is_key_input_array[5] && !is_key_input_pre_array[5])
                                    {
                                        is_jump = true;
                                        id_action = id_action_jump;
                                    }
                                    else if (is_key_input_array[3] && is_korosan_type && !is_hosokoro)
                                    {
                                        is_squat = true;
                                        id_action = (int)Definition.IdKorosanAction.squat0;
                                    }
                                }

                                // Cutscene flags replace both the current and the stand action of
                                // the korosan player, so the stand logic below keeps them. Action
                                // 14 loops graphs 5 to 15, action 15 plays the guard sound on
                                // graph 10, and action 16 loops graphs 7 to 13.
                                if (is_keybord)
                                {
                                    if (host.id_chara == Definition.IdChara.korosan)
                                    {
                                        id_action = id_action_stand = 14;
                                        if (host.id_graph > 15)
                                        {
                                            host.id_graph = 5;
                                        }
                                    }
                                }
                                else if (is_ojigi)
                                {
                                    if (host.id_chara == Definition.IdChara.korosan)
                                    {
                                        id_action = id_action_stand = 15;
                                        if (host.id_graph == 10)
                                        {
                                            PlaySound(Definition.IdSound.guard);
                                        }
                                    }
                                }
                                else if (is_gakki && host.id_chara == Definition.IdChara.korosan)
                                {
                                    id_action = id_action_stand = 16;
                                    if (host.id_graph > 13)
                                    {
                                        host.id_graph = 7;
                                    }
                                }
                            }
                            else if (host.id_chara == Definition.IdChara.korosan_dark)
                            {
                                switch (host.id_pattern_action)
                                {
                                    // Pattern 1 holds the knockout action facing left; events give
                                    // it to a defeated boss.
                                    case 1:
                                        is_knockout = true;
                                        is_right = false;
                                        id_action = 10;
                                        break;
                                    // Pattern 2 is the first boss fight: a hit makes it jump.
                                    // Otherwise it faces left, walks left at 0.75 until more than
                                    // 3 units left of pos_init, does attack0, turns right, walks
                                    // back to pos_init and starts over.
                                    case 2:
                                        if (host.is_damaged)
                                        {
                                            id_action = id_action_jump;
                                            is_jump = true;
                                            host.is_damaged = false;
                                            break;
                                        }
                                        switch (host.id_action_status)
                                        {
                                            case 1:
                                                is_right = true;
                                                host.SetNextIdActionStatus(3, 30.0f);
                                                break;
                                            case 2:
                                                if (host.x >= host.pos_init.x - 3.0f)
                                                {
                                                    is_right = false;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 0.75f;
                                                }
                                                else
                                                {
                                                    is_right = false;
                                                    id_action = id_action_attack0;
                                                    is_attack = true;
                                                    host.SetNextIdActionStatus(1, 0.0f);
                                                }
                                                break;
                                            case 3:
                                                if (host.x <= host.pos_init.x)
                                                {
                                                    is_right = true;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 0.75f;
                                                }
                                                else
                                                {
                                                    host.SetNextIdActionStatus(0, 0.0f);
                                                }
                                                break;
                                            default:
                                                is_right = false;
                                                host.SetNextIdActionStatus(2, 30.0f);
                                                break;
                                        }
                                        break;
                                    // Pattern 3 is the exit after defeat: walk back to within 0.5
                                    // of pos_init, jump right while dropping a banana item, jump
                                    // again 10 frames later, then keep walking right.
                                    case 3:
                                        switch (host.id_action_status)
                                        {
                                            case 0:
                                                if (Math.Abs(host.x - host.pos_init.x) >= 0.5f)
                                                {
                                                    is_right = host.x - host.pos_init.x <= 0;
                                                    is_move = true;
                                                    id_action = id_action_walk;
                                                    move_rate = 0.75f;
                                                }
                                                else
                                                {
                                                    host.id_action_status++;
                                                }
                                                break;
                                            case 1:
                                                is_right = true;
                                                is_move = true;
                                                is_jump = true;
                                                id_action = id_action_jump;
                                                host.id_action_status++;
                                                host.sub_auto_action_frame = 10.0f;
                                                item_list.Add(LoadItem(Definition.IdItem.banana, host.pos));
                                                break;
                                            case 2:
                                                is_right = true;
                                                is_move = true;
                                                host.sub_auto_action_frame--;
                                                if (host.sub_auto_action_frame <= 0)
                                                {
                                                    is_jump = true;
                                                    id_action = id_action_jump;
                                                    host.id_action_status++;
                                                }
                                                break;
                                            case 3:
                                                is_right = true;
                                                is_move = true;
                                                break;
                                        }
                                        break;
                                    // Pattern 4 is pattern 2 with a guard on hit, 4 units of
                                    // reach, speed 0.85, attack1, and a bone0 throw at status 4
                                    // before each new round.
                                    case 4:
                                        if (host.is_damaged)
                                        {
                                            id_action = 13;
                                            is_guard = true;
                                            host.is_damaged = false;
                                            break;
                                        }
                                        switch (host.id_action_status)
                                        {
                                            case 1:
                                                is_right = true;
                                                host.SetNextIdActionStatus(3, 30.0f);
                                                break;
                                            case 2:
                                                if (host.x >= host.pos_init.x - 4.0f)
                                                {
                                                    is_right = false;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 0.85f;
                                                }
                                                else
                                                {
                                                    is_right = false;
                                                    id_action = id_action_attack1;
                                                    is_attack = true;
                                                    host.SetNextIdActionStatus(1, 0.0f);
                                                }
                                                break;
                                            case 3:
                                                if (host.x <= host.pos_init.x)
                                                {
                                                    is_right = true;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 0.85f;
                                                }
                                                else
                                                {
                                                    host.SetNextIdActionStatus(4, 0.0f);
                                                }
                                                break;
                                            case 4:
                                                id_action = (int)Definition.IdKorosanAction.bone0;
                                                is_right = false;
                                                is_sub_attack = true;
                                                host.SetNextIdActionStatus(0, 0.0f);
                                                break;
                                            default:
                                                is_right = false;
                                                host.SetNextIdActionStatus(2, 30.0f);
                                                break;
                                        }
                                        break;
                                    // Pattern 5 walks to within 0.5 of 2 units left of pos_init,
                                    // drops a tree item, then fades over 10 frames (alpha 1.0, 0.9
                                    // and so on down to 0.1) and rests at status 3, which has no
                                    // case.
                                    case 5:
                                        switch (host.id_action_status)
                                        {
                                            case 0:
                                                if (Math.Abs(host.x - (host.pos_init.x - 2.0f)) >= 0.5f)
                                                {
                                                    is_right = host.x - (host.pos_init.x - 2.0f) <= 0;
                                                    is_move = true;
                                                    id_action = id_action_walk;
                                                    move_rate = 0.75f;
                                                }
                                                else
                                                {
                                                    host.id_action_status++;
                                                }
                                                break;
                                            case 1:
                                                host.id_action_status++;
                                                host.sub_auto_action_frame = 10.0f;
                                                item_list.Add(LoadItem(Definition.IdItem.tree, host.pos));
                                                break;
                                            case 2:
                                                is_right = false;
                                                host.alpha_rate = host.sub_auto_action_frame / 10.0f;
                                                host.sub_auto_action_frame--;
                                                if (host.sub_auto_action_frame <= 0)
                                                {
                                                    host.id_action_status++;
                                                }
                                                break;
                                        }
                                        break;
                                    // Pattern 6 is the hardest round: jump on hit, 6 units of
                                    // reach, full speed, attack2, a bone0 throw, and 20-frame
                                    // delays instead of 30.
                                    case 6:
                                        if (host.is_damaged)
                                        {
                                            id_action = id_action_jump;
                                            is_jump = true;
                                            host.is_damaged = false;
                                            break;
                                        }
                                        switch (host.id_action_status)
                                        {
                                            case 1:
                                                is_right = true;
                                                host.SetNextIdActionStatus(3, 20.0f);
                                                break;
                                            case 2:
                                                if (host.x >= host.pos_init.x - 6.0f)
                                                {
                                                    is_right = false;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    is_right = false;
                                                    id_action = id_action_attack2;
                                                    is_attack = true;
                                                    host.SetNextIdActionStatus(1, 0.0f);
                                                }
                                                break;
                                            case 3:
                                                if (host.x <= host.pos_init.x)
                                                {
                                                    is_right = true;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    host.SetNextIdActionStatus(4, 0.0f);
                                                }
                                                break;
                                            case 4:
                                                id_action = (int)Definition.IdKorosanAction.bone0;
                                                is_right = false;
                                                is_sub_attack = true;
                                                host.SetNextIdActionStatus(0, 0.0f);
                                                break;
                                            default:
                                                is_right = false;
                                                host.SetNextIdActionStatus(2, 20.0f);
                                                break;
                                        }
                                        break;
                                    // Patterns 31, 100 and 101 just walk; 40 and 41 repeat the
                                    // same looping actions as is_gakki and is_ojigi for this
                                    // character.
                                    case 31:
                                        is_right = true;
                                        id_action = id_action_walk;
                                        is_move = true;
                                        break;
                                    case 40:
                                        id_action_stand = id_action = 16;
                                        if (host.id_graph > 13)
                                        {
                                            host.id_graph = 7;
                                        }
                                        break;
                                    case 41:
                                        id_action_stand = id_action = 15;
                                        if (host.id_graph == 10)
                                        {
                                            PlaySound(Definition.IdSound.guard);
                                        }
                                        break;
                                    case 100:
                                        is_right = false;
                                        id_action = id_action_walk;
                                        is_move = true;
                                        break;
                                    case 101:
                                        is_right = true;
                                        id_action = id_action_walk;
                                        is_move = true;
                                        break;
                                }
                            }
                            else if (host.id_chara == Definition.IdChara.gorou)
                            {
                                // gorou patterns: 1 walks left. Pattern 2 plays three rounds, each
                                // a jump-walk right to 5 units past pos_init, a turn, a walk left
                                // to pos_init and one attack, ending with attack0 at status 2,
                                // attack1 at 6 and attack2 at 10. Status order: 0, 3, 1, 2, 4, 7,
                                // 5, 6, 8, 11, 9, 10, then 0 again.
                                switch (host.id_pattern_action)
                                {
                                    case 1:
                                        id_action = id_action_walk;
                                        is_move = true;
                                        is_right = false;
                                        break;
                                    case 2:
                                        if (host.is_damaged)
                                        {
                                            id_action = id_action_jump;
                                            is_jump = true;
                                            host.is_damaged = false;
                                            break;
                                        }
                                        switch (host.id_action_status)
                                        {
                                            case 1:
                                                is_right = false;
                                                id_action = id_action_jump;
                                                host.SetNextIdActionStatus(2, 20.0f);
                                                break;
                                            case 2:
                                                if (host.x >= host.pos_init.x)
                                                {
                                                    is_right = false;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    is_right = false;
                                                    id_action = id_action_attack0;
                                                    is_attack = true;
                                                    host.SetNextIdActionStatus(4, 0.0f);
                                                }
                                                break;
                                            case 3:
                                                if (host.x <= host.pos_init.x + 5.0f)
                                                {
                                                    is_right = true;
                                                    is_jump = true;
                                                    id_action = id_action_jump;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    host.SetNextIdActionStatus(1, 0.0f);
                                                }
                                                break;
                                            case 4:
                                                is_right = true;
                                                id_action = id_action_jump;
                                                host.SetNextIdActionStatus(7, 20.0f);
                                                break;
                                            case 5:
                                                is_right = false;
                                                id_action = id_action_jump;
                                                host.SetNextIdActionStatus(6, 20.0f);
                                                break;
                                            case 6:
                                                if (host.x >= host.pos_init.x)
                                                {
                                                    is_right = false;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    is_right = false;
                                                    id_action = id_action_attack1;
                                                    is_attack = true;
                                                    host.SetNextIdActionStatus(8, 0.0f);
                                                }
                                                break;
                                            case 7:
                                                if (host.x <= host.pos_init.x + 5.0f)
                                                {
                                                    is_right = true;
                                                    is_jump = true;
                                                    id_action = id_action_jump;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    host.SetNextIdActionStatus(5, 0.0f);
                                                }
                                                break;
                                            case 8:
                                                is_right = true;
                                                id_action = id_action_jump;
                                                host.SetNextIdActionStatus(11, 20.0f);
                                                break;
                                            case 9:
                                                is_right = false;
                                                id_action = id_action_jump;
                                                host.SetNextIdActionStatus(10, 20.0f);
                                                break;
                                            case 10:
                                                if (host.x >= host.pos_init.x)
                                                {
                                                    is_right = false;
                                                    id_action = id_action_walk;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    is_right = false;
                                                    id_action = id_action_attack2;
                                                    is_attack = true;
                                                    host.SetNextIdActionStatus(0, 0.0f);
                                                }
                                                break;
                                            case 11:
                                                if (host.x <= host.pos_init.x + 5.0f)
                                                {
                                                    is_right = true;
                                                    is_jump = true;
                                                    id_action = id_action_jump;
                                                    is_move = true;
                                                    move_rate = 1.0f;
                                                }
                                                else
                                                {
                                                    host.SetNextIdActionStatus(9, 0.0f);
                                                }
                                                break;
                                            default:
                                                is_right = true;
                                                id_action = id_action_jump;
                                                host.SetNextIdActionStatus(3, 20.0f);
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                        break;

                    // hosoinu has the single action 0. Pattern 1 walks left; pattern 2 jumps right
                    // on its first frame and then keeps walking right; any other pattern pins
                    // id_graph to 0.
                    case Definition.IdChara.hosoinu:
                        id_action_stand = 0;
                        id_action_walk = 0;
                        id_action_jump = 0;
                        id_action = 0;
                        switch (host.id_pattern_action)
                        {
                            case 1:
                                is_move = true;
                                is_right = false;
                                break;
                            case 2:
                                switch (host.id_action_status)
                                {
                                    case 0:
                                        is_move = true;
                                        is_jump = true;
                                        is_right = true;
                                        host.id_action_status++;
                                        break;
                                    case 1:
                                        is_move = true;
                                        is_right = true;
                                        break;
                                }
                                break;
                            default:
                                host.id_graph = 0;
                                break;
                        }
                        break;
                }

                // No intent means standing; a squat instead keeps its action and sets
                // id_graph_frame back to 0 each frame.
                bool is_stand = !(is_move || is_attack || is_sub_attack || is_guard || is_jump || is_knockout);
                if (is_stand)
                {
                    if (is_squat)
                    {
                        host.id_graph_frame = 0;
                    }
                    else
                    {
                        id_action = id_action_stand;
                    }
                }
                else
                {
                    // Only one of move, attack or guard is applied; the jump is handled separately
                    // below and can combine with a move.
                    if (is_move)
                    {
                        host.Move(is_right, move_rate);
                        // kedama and gorou play a thud and rumble the pad on ground frames whose
                        // id_graph is a multiple of 10, tying the sound to the walk animation.
                        if (host.is_ground && host.id_graph % 10 == 0)
                        {
                            if (host.id_chara == Definition.IdChara.kedama || host.id_chara == Definition.IdChara.gorou)
                            {
                                PlaySound(Definition.IdSound.doshin);
                                Shock(0.2f, 500);
                            }
                        }
                    }
                    else if (is_attack || is_sub_attack)
                    {
                        // The action is set before Attack so Attack works on the new action.
                        host.SetIdAction(id_action, graph_info_array[id_action]);
                        host.Attack();
                        if (host.id_chara == Definition.IdChara.korosan)
                        {
                            // The swing sound and rumble play for korosan attacks on the ground or
                            // in a first jump only (jump_counter at most 1).
                            if (is_attack && korosan.jump_counter <= 1.0f)
                            {
                                PlaySound(Definition.IdSound.suburi0);
                                Shock(0.1f, 100);
                            }
                        }
                    }
                    else if (is_guard && !is_force_squat)
                    {
                        host.SetIdAction(id_action, graph_info_array[id_action]);
                        // Guard is refused while the squat is held.
                        host.Guard();
                        PlaySound(Definition.IdSound.guard);
                    }
                }

                // A held squat cancels the jump. SetIdAction comes first, so the jump animation is
                // set even when Jump refuses.
                if (is_jump && !is_force_squat)
                {
                    host.SetIdAction(id_action, graph_info_array[id_action]);
                    float jump_counter_pre = host.jump_counter;
                    host.Jump();
                    switch (host.id_chara)
                    {
                        case Definition.IdChara.korosan:
                        case Definition.IdChara.hosokoro:
                        case Definition.IdChara.korosan_dark:
                        case Definition.IdChara.hosoinu:
                            // Sound only when Jump actually changed jump_counter, so a refused
                            // jump is silent; counter 1 means the first jump and any other value a
                            // further jump.
                            if (host.jump_counter != jump_counter_pre)
                            {
                                if (host.jump_counter == 1.0f)
                                {
                                    PlaySound(Definition.IdSound.jump0);
                                }
                                else
                                {
                                    PlaySound(Definition.IdSound.jump1);
                                }
                                if (host.id_chara == Definition.IdChara.korosan)
                                {
                                    Shock(0.2f, 150);
                                }
                            }
                            break;
                        case Definition.IdChara.kedama:
                        case Definition.IdChara.gorou:
                            PlaySound(Definition.IdSound.jump2);
                            break;
                    }
                }

                // Turns the character when a script or input changed direction without a Move that
                // already did it.
                if (host.is_right != is_right)
                {
                    host.Move(is_right, 0.0f);
                }
            }

            // Physics runs every frame, busy or not: Air applies gravity, then every block pushes
            // the character out. Comparing is_ground before and after detects the landing frame.
            bool is_ground_pre = host.is_ground;
            host.Air();
            foreach (Block b in block_list)
            {
                b.Detect(host);
            }

            // Landing feedback exists for the player types and the big characters only.
            if (host.is_ground && !is_ground_pre)
            {
                switch (host.id_chara)
                {
                    case Definition.IdChara.korosan:
                    case Definition.IdChara.korosan_dark:
                        PlaySound(Definition.IdSound.ground0);
                        if (host.id_chara == Definition.IdChara.korosan)
                        {
                            Shock(0.2f, 150);
                        }
                        break;
                    case Definition.IdChara.kedama:
                    case Definition.IdChara.gorou:
                        PlaySound(Definition.IdSound.ground1);
                        Shock(0.3f, 300);
                        break;
                }
            }

            // Knockout overrides everything: action 7 when the player is a kedama, else 10, with
            // hosokoro taking the korosan table. id_graph is held at 13, which RunEvent waits for
            // before stopping updates.
            if (is_knockout)
            {
                if (korosan.id_chara == Definition.IdChara.kedama)
                {
                    id_action = 7;
                }
                else
                {
                    id_action = 10;
                }

                if (host.id_chara == Definition.IdChara.hosokoro)
                {
                    host.SetIdAction(id_action, korosan_graph_info_array[id_action]);
                }
                else
                {
                    host.SetIdAction(id_action, graph_info_array[id_action]);
                }

                if (host.id_graph > 13)
                {
                    host.id_graph = 13;
                }
            }
            else if (!host.is_ground && !is_force_squat && host.IsAllowAction && host.auto_action_frame > float.MinValue)
            {
                id_action = id_action_jump;
            }

            // The chosen action is applied every frame, after all of the overrides above.
            host.SetIdAction(id_action, graph_info_array[id_action]);

            // Sampled after this frame's Attack call but before Run advances the action, so the
            // spawn checks below run only while an action is busy.
            bool is_action_running = !host.IsAllowAction;

            host.Run();

            if (is_action_running)
            {
                switch (host.id_chara)
                {
                    case Definition.IdChara.koronesuki:
                    case Definition.IdChara.koronesuki_dark:
                        switch (host.id_pattern_action)
                        {
                            // koronesuki pattern 4 throws two projectiles when attack_frame is
                            // exactly 14.0: one forward and one backward at 0.04 per frame, with
                            // jump_speed cut to 65% and is_break_polygon set so they shatter on
                            // contact. The exact float comparison only matches when attack_frame
                            // lands on 14.0.
                            case 4:
                                if (host.attack_frame == 14.0f)
                                {
                                    Chara attack_wk;
                                    if (host.id_chara == Definition.IdChara.koronesuki_dark)
                                    {
                                        attack_wk = new Chara(host.pos_center, VGet(0.4f, 0.6f, 0.0f), effect_graph_info_array[7], false);
                                    }
                                    else
                                    {
                                        attack_wk = new Chara(host.pos_center, VGet(0.4f, 0.6f, 0.0f), effect_graph_info_array[8], false);
                                    }
                                    if (host.is_right)
                                    {
                                        attack_wk.auto_speed.x = 0.04f;
                                    }
                                    else
                                    {
                                        attack_wk.auto_speed.x = -0.04f;
                                        attack_wk.rotate = -0.3f;
                                    }
                                    // is_break_polygon makes RunDamageKorosan shatter the
                                    // projectile into AddBreakCharaEffect pieces when it hits.
                                    attack_wk.is_break_polygon = true;
                                    attack_wk.jump_speed *= 0.65f;
                                    attack_wk.Jump();
                                    enemy_attack_list.Add(attack_wk);

                                    if (host.id_chara == Definition.IdChara.koronesuki_dark)
                                    {
                                        attack_wk = new Chara(host.pos_center, VGet(0.4f, 0.6f, 0.0f), effect_graph_info_array[7], false);
                                    }
                                    else
                                    {
                                        attack_wk = new Chara(host.pos_center, VGet(0.4f, 0.6f, 0.0f), effect_graph_info_array[8], false);
                                    }
                                    if (host.is_right)
                                    {
                                        attack_wk.auto_speed.x = -0.04f;
                                    }
                                    else
                                    {
                                        attack_wk.auto_speed.x = 0.04f;
                                        attack_wk.rotate = 0.3f;
                                    }
                                    attack_wk.is_break_polygon = true;
                                    attack_wk.jump_speed *= 0.65f;
                                    attack_wk.Jump();
                                    enemy_attack_list.Add(attack_wk);
                                }
                                break;
                            // Patterns 1 and 6 throw one projectile at attack_frame 15 from an
                            // offset in front: 0.6 right or 0.3 left of pos and 0.6 up, tilted 0.3
                            // radians toward the throw.
                            case 1:
                            case 6:
                                if (host.attack_frame == 15.0f)
                                {
                                    VECTOR pos_wk = host.pos;
                                    if (host.is_right)
                                    {
                                        pos_wk = VAdd(pos_wk, VGet(0.6f, 0.6f, 0.0f));
                                    }
                                    else
                                    {
                                        pos_wk = VAdd(pos_wk, VGet(-0.3f, 0.6f, 0.0f));
                                    }

                                    Chara attack_wk;
                                    if (host.id_chara == Definition.IdChara.koronesuki_dark)
                                    {
                                        attack_wk = new Chara(pos_wk, VGet(0.4f, 0.6f, 0.0f), effect_graph_info_array[6], false);
                                    }
                                    else
                                    {
                                        attack_wk = new Chara(pos_wk, VGet(0.4f, 0.6f, 0.0f), effect_graph_info_array[8], false);
                                    }
                                    if (host.is_right)
                                    {
                                        attack_wk.auto_speed.x = 0.04f;
                                        attack_wk.rotate = 0.3f;
                                    }
                                    else
                                    {
                                        attack_wk.auto_speed.x = -0.04f;
                                        attack_wk.rotate = -0.3f;
                                    }
                                    attack_wk.is_break_polygon = true;
                                    attack_wk.jump_speed *= 0.65f;
                                    attack_wk.Jump();
                                    enemy_attack_list.Add(attack_wk);
                                }
                                break;
                        }
                        break;

                    // korosan-type melee spawns one hit box when attack_frame equals
                    // attack_frame_max minus 5. Example for attack2 facing right with size_rate.x
                    // 1: a 1.5 x 1.0 box at pos_center + (-0.1, -0.65) moving 0.125 per frame for
                    // 10 frames; squat1 uses the same box at half speed. Offset, size and speed
                    // all scale with size_rate.x.
                    case Definition.IdChara.korosan:
                    case Definition.IdChara.korosan_dark:
                        switch ((Definition.IdKorosanAction)host.id_action)
                        {
                            case Definition.IdKorosanAction.attack0:
                            case Definition.IdKorosanAction.attack1:
                            case Definition.IdKorosanAction.attack2:
                            case Definition.IdKorosanAction.squat1:
                                // Player attacks switch the chat to the attack category while
                                // attack_frame is 0 or below.
                                if (!host.is_enemy && host.attack_frame <= 0)
                                {
                                    SetChat(Definition.IdChat.attack);
                                }

                                if (host.attack_frame == host.attack_frame_max - 5.0f)
                                {
                                    VECTOR offset;
                                    VECTOR size;
                                    float speed;
                                    int id_effect;

                                    switch ((Definition.IdKorosanAction)id_action)
                                    {
                                        case Definition.IdKorosanAction.attack0:
                                            // Enemy versions use effect graphs 13 to 15 instead of
                                            // the player's 3 to 5.
                                            id_effect = host.is_enemy ? 13 : 3;
                                            if (host.is_right)
                                            {
                                                offset = VGet(-0.1f, -0.45f, 0.0f);
                                                speed = 0.05f;
                                            }
                                            else
                                            {
                                                offset = VGet(-0.9f, -0.45f, 0.0f);
                                                speed = -0.05f;
                                            }
                                            size = VGet(1.0f, 0.6f, 0.0f);
                                            break;
                                        case Definition.IdKorosanAction.attack1:
                                            id_effect = host.is_enemy ? 14 : 4;
                                            if (host.is_right)
                                            {
                                                offset = VGet(-0.1f, -0.65f, 0.0f);
                                                speed = 0.075f;
                                            }
                                            else
                                            {
                                                offset = VGet(-0.9f, -0.65f, 0.0f);
                                                speed = -0.075f;
                                            }
                                            size = VGet(1.0f, 0.6f, 0.0f);
                                            break;
                                        case Definition.IdKorosanAction.attack2:
                                        case Definition.IdKorosanAction.squat1:
                                            id_effect = host.is_enemy ? 15 : 5;
                                            if (host.is_right)
                                            {
                                                offset = VGet(-0.1f, -0.65f, 0.0f);
                                                speed = 0.125f;
                                            }
                                            else
                                            {
                                                offset = VGet(-1.3f, -0.65f, 0.0f);
                                                speed = -0.125f;
                                            }
                                            if (id_action == (int)Definition.IdKorosanAction.squat1)
                                            {
                                                speed /= 2.0f;
                                            }
                                            size = VGet(1.5f, 1.0f, 0.0f);
                                            break;
                                        default:
                                            offset = VGet(0.0f, 0.0f, 0.0f);
                                            size = VGet(0.0f, 0.0f, 0.0f);
                                            speed = 0.0f;
                                            id_effect = 3;
                                            break;
                                    }

                                    // Scaling keeps the hit box matched to characters drawn larger
                                    // than their graph, such as a scaled boss.
                                    offset = VScale(offset, host.size_rate.x);
                                    size = VScale(size, host.size_rate.x);
                                    speed *= host.size_rate.x;

                                    // The hit box copies owner, side and action so RunDamageEnemy
                                    // can pick power and sound from id_chara and id_action.
                                    Chara attack_wk = new Chara(VAdd(host.pos_center, offset), size, effect_graph_info_array[id_effect], false);
                                    attack_wk.id_chara = host.id_chara;
                                    attack_wk.is_enemy = host.is_enemy;
                                    attack_wk.is_boss = host.is_boss;
                                    attack_wk.id_action = id_action;
                                    attack_wk.is_gravity = false;
                                    // The hit box graph is flipped to match the owner's facing.
                                    attack_wk.FlipGraph(host.is_right);
                                    attack_wk.auto_speed.x = speed;
                                    attack_wk.auto_exist_frame_max = 10.0f;

                                    // Side decides the list: enemy boxes are only tested against
                                    // the player, player boxes only against koronesuki_dark_list.
                                    if (host.is_enemy)
                                    {
                                        enemy_attack_list.Add(attack_wk);
                                    }
                                    else
                                    {
                                        attack_list.Add(attack_wk);
                                    }
                                }
                                break;

                            // bone0 spawns a 0.5 x 0.5 bone without gravity, moving ±0.08 and
                            // turning ±0.1 radians per frame, and is_break_polygon lets it
                            // shatter. For the player it costs one yubi_counter, which the
                            // property keeps from going below 0.
                            case Definition.IdKorosanAction.bone0:
                                if (host.attack_frame <= 0)
                                {
                                    if (!host.is_enemy)
                                    {
                                        SetChat(Definition.IdChat.attack);
                                    }

                                    VECTOR offset;
                                    float speed;
                                    float rotate_speed;
                                    int id_effect;

                                    if (host.is_right)
                                    {
                                        offset = VGet(0.25f, -0.35f, 0.0f);
                                        speed = 0.08f;
                                        rotate_speed = 0.1f;
                                    }
                                    else
                                    {
                                        offset = VGet(-0.55f, -0.35f, 0.0f);
                                        speed = -0.08f;
                                        rotate_speed = -0.1f;
                                    }

                                    id_effect = host.is_enemy ? 16 : 2;

                                    Chara bone_wk = new Chara(VAdd(host.pos_center, offset), VGet(0.5f, 0.5f, 0.0f), effect_graph_info_array[id_effect], false);
                                    bone_wk.id_chara = host.id_chara;
                                    bone_wk.is_enemy = host.is_enemy;
                                    bone_wk.is_boss = host.is_boss;
                                    bone_wk.id_action = id_action;
                                    bone_wk.is_break_polygon = true;
                                    bone_wk.is_gravity = false;
                                    // is_detect_process false is set on the bone only; what it
                                    // switches off lives in Chara.
                                    bone_wk.is_detect_process = false;
                                    bone_wk.auto_speed.x = speed;
                                    bone_wk.auto_rotate = rotate_speed;

                                    PlaySound(Definition.IdSound.suburi0);

                                    if (host.is_enemy)
                                    {
                                        enemy_attack_list.Add(bone_wk);
                                    }
                                    else
                                    {
                                        Shock(0.1f, 500);
                                        attack_list.Add(bone_wk);
                                        // The throw is paid for here, when the bone appears, not
                                        // when the key is pressed.
                                        yubi_counter--;
                                    }
                                }
                                break;
                        }
                        break;

                    // Big-character attacks fire on particular frames: attack0 on graph 3, attack1
                    // on graph 10, and attack2 on every attack_frame divisible by 5 while below
                    // attack_frame_max minus 1.
                    case Definition.IdChara.kedama:
                    case Definition.IdChara.gorou:
                        switch ((Definition.IdBigAction)host.id_action)
                        {
                            case Definition.IdBigAction.attack0:
                            case Definition.IdBigAction.attack1:
                            case Definition.IdBigAction.attack2:
                                {
                                    if (!host.is_enemy && host.attack_frame <= 0)
                                    {
                                        SetChat(Definition.IdChat.attack);
                                    }

                                    VECTOR offset = VGet(0.0f, 0.0f, 0.0f);
                                    VECTOR size = VGet(0.0f, 0.0f, 0.0f);
                                    float speed = 0.0f;
                                    int id_effect = 3;
                                    bool is_shot = false;

                                    switch ((Definition.IdBigAction)id_action)
                                    {
                                        case Definition.IdBigAction.attack0:
                                            if (host.id_graph == 3)
                                            {
                                                is_shot = true;
                                                PlaySound(Definition.IdSound.suburi1);
                                                id_effect = host.is_enemy ? 13 : 3;
                                                if (host.is_right)
                                                {
                                                    offset = VGet(-0.1f, -0.45f, 0.0f);
                                                    speed = 0.05f;
                                                }
                                                else
                                                {
                                                    offset = VGet(-0.9f, -0.05f, 0.0f);
                                                    speed = -0.05f;
                                                }
                                                size = VGet(1.0f, 0.6f, 0.0f);
                                            }
                                            break;
                                        case Definition.IdBigAction.attack1:
                                            if (host.id_graph == 10)
                                            {
                                                is_shot = true;
                                                PlaySound(Definition.IdSound.suburi1);
                                                id_effect = host.is_enemy ? 14 : 4;
                                                if (host.is_right)
                                                {
                                                    offset = VGet(-0.1f, -1.25f, 0.0f);
                                                    speed = 0.075f;
                                                }
                                                else
                                                {
                                                    offset = VGet(-0.9f, -0.85f, 0.0f);
                                                    speed = -0.075f;
                                                }
                                                size = VGet(1.0f, 0.6f, 0.0f);
                                            }
                                            break;
                                        case Definition.IdBigAction.attack2:
                                            if (host.attack_frame % 5.0f == 0 && host.attack_frame < host.attack_frame_max - 1.0f)
                                            {
                                                is_shot = true;
                                                PlaySound(Definition.IdSound.suburi1);
                                                id_action = (int)Definition.IdBigAction.attack2;
                                                id_effect = host.is_enemy ? 15 : 5;
                                                if (host.is_right)
                                                {
                                                    offset = VGet(-0.1f, -0.35f, 0.0f);
                                                    speed = 0.125f;
                                                }
                                                else
                                                {
                                                    offset = VGet(-1.3f, -0.35f, 0.0f);
                                                    speed = -0.125f;
                                                }
                                                // Spreads attack2 shots vertically: the multiplier
                                                // is (int)(attack_frame / 3) - 2, so attack_frame 15
                                                // gives 3 (offset.y -1.05 facing right), 5 gives -1
                                                // (+0.35) and 0 gives -2 (+0.70).
                                                offset.y *= (int)(host.attack_frame / 3.0f) - 2;
                                                size = VGet(1.5f, 1.0f, 0.0f);
                                            }
                                            break;
                                    }

                                    if (is_shot)
                                    {
                                        // Same size_rate.x scaling as the korosan hit boxes; for a
                                        // kedama or gorou at 6x everything grows sixfold.
                                        offset = VScale(offset, host.size_rate.x);
                                        size = VScale(size, host.size_rate.x);
                                        speed *= host.size_rate.x;

                                        Chara attack_wk = new Chara(VAdd(host.pos_center, offset), size, effect_graph_info_array[id_effect], false);
                                        attack_wk.id_chara = host.id_chara;
                                        attack_wk.is_enemy = host.is_enemy;
                                        attack_wk.is_boss = host.is_boss;
                                        attack_wk.id_action = id_action;
                                        attack_wk.is_gravity = false;
                                        attack_wk.FlipGraph(host.is_right);
                                        attack_wk.auto_speed.x = speed;
                                        attack_wk.auto_exist_frame_max = 10.0f;

                                        if (host.is_enemy)
                                        {
                                            enemy_attack_list.Add(attack_wk);
                                        }
                                        else
                                        {
                                            attack_list.Add(attack_wk);
                                        }
                                    }
                                }
                                break;
                        }
                        break;
                }
            }

            // Arena walls for korosan, kedama, gorou and korosan_dark while is_allow_move_line is
            // set.
            if (is_allow_move_line)
            {
                if (host.id_chara == Definition.IdChara.korosan ||
                    host.id_chara == Definition.IdChara.kedama ||
                    host.id_chara == Definition.IdChara.gorou ||
                    host.id_chara == Definition.IdChara.korosan_dark)
                {
                    if (host.detect_left < allow_move_line_0)
                    {
                        // Past the left line, pos.x is put on the line.
                        host.pos = VGet(allow_move_line_0, host.y, host.z);
                    }
                    else if (host.detect_right > allow_move_line_1)
                    {
                        // Past the right line, pos.x becomes the line minus the detect width, so
                        // the right edge lands on the line.
                        host.pos = VGet(allow_move_line_1 - (host.detect_right - host.detect_left), host.y, host.z);
                    }
                }
            }
        }

        /// <summary>
        /// Runs all characters in a fixed order: the player, visible koronesuki_dark (bosses
        /// included), visible friendly koronesuki, then guest and guest2. The lists come
        /// camera-filtered from Run, and each character gets the animation table matching its
        /// id_chara.
        /// </summary>
        void RunChara(List<Chara> koronesuki_dark_list, List<Chara> koronesuki_list, ref List<Block> block_list)
        {
            if (is_run_enable)
            {
                GraphInfo[] korosan_graph;
                // The player's table is korosan's for korosan and hosokoro, otherwise kedama's.
                if (korosan.id_chara == Definition.IdChara.korosan || korosan.id_chara == Definition.IdChara.hosokoro)
                {
                    korosan_graph = korosan_graph_info_array;
                }
                else
                {
                    korosan_graph = kedama_graph_info_array;
                }
                RunChara(korosan, korosan_graph, ref block_list);

                foreach (Chara enemy in koronesuki_dark_list)
                {
                    GraphInfo[] enemy_graph;
                    if (enemy.is_boss)
                    {
                        if (enemy.id_chara == Definition.IdChara.korosan_dark)
                        {
                            enemy_graph = korosan_dark_graph_info_array;
                        }
                        else
                        {
                            enemy_graph = gorou_graph_info_array;
                        }
                    }
                    else
                    {
                        enemy_graph = koronesuki_dark_graph_info_array;
                    }
                    RunChara(enemy, enemy_graph, ref block_list);
                }

                foreach (Chara koronesuki in koronesuki_list)
                {
                    RunChara(koronesuki, koronesuki_graph_info_array, ref block_list);
                }

                // Keeps the player from passing x 0 to the left.
                if (korosan.x < 0)
                {
                    korosan.pos = VGet(0.0f, korosan.y, korosan.z);
                }

                // Guests run with their own tables; a guest with any other id_chara is not updated
                // here.
                if (guest != null)
                {
                    switch (guest.id_chara)
                    {
                        case Definition.IdChara.korosan_dark:
                            RunChara(guest, korosan_dark_graph_info_array, ref block_list);
                            break;
                        case Definition.IdChara.gorou:
                            RunChara(guest, gorou_graph_info_array, ref block_list);
                            break;
                        case Definition.IdChara.kedama:
                            RunChara(guest, kedama_graph_info_array, ref block_list);
                            break;
                        case Definition.IdChara.hosoinu:
                            RunChara(guest, hosoinu_graph_info_array, ref block_list);
                            break;
                    }
                }

                if (guest2 != null)
                {
                    switch (guest2.id_chara)
                    {
                        case Definition.IdChara.korosan_dark:
                            RunChara(guest2, korosan_dark_graph_info_array, ref block_list);
                            break;
                        case Definition.IdChara.gorou:
                            RunChara(guest2, gorou_graph_info_array, ref block_list);
                            break;
                        case Definition.IdChara.kedama:
                            RunChara(guest2, kedama_graph_info_array, ref block_list);
                            break;
                        case Definition.IdChara.hosoinu:
                            RunChara(guest2, hosoinu_graph_info_array, ref block_list);
                            break;
                    }
                }
            }
            else if (is_guruguru2 && guest != null)
            {
                // With is_run_enable false, only guest moves; event 1 relies on this while the
                // grey frozen screen shows.
                RunChara(guest, korosan_dark_graph_info_array, ref block_list);
            }
        }

        /// <summary>
        /// Enemies take damage first, then the player. The player's action is passed as an int so
        /// RunDamageKorosan can set the damage reaction and hand it back.
        /// </summary>
        void RunDamage(ref List<Chara> koronesuki_dark_list, ref List<Chara> koronesuki_list, ref Definition.IdKorosanAction id_korosan_action, ref bool is_force_squat)
        {
            RunDamageEnemy(ref koronesuki_dark_list, ref koronesuki_list);

            int id_action = (int)id_korosan_action;
            RunDamageKorosan(ref koronesuki_dark_list, ref id_action, ref is_force_squat);
            id_korosan_action = (Definition.IdKorosanAction)id_action;
        }

        /// <summary>
        /// Removes defeated enemies and resolves the player's attacks. The list parameters are
        /// Run's camera-filtered copies, while RemoveKoronesukiDark and this.koronesuki_list update
        /// the field lists, so both stay in step.
        /// </summary>
        void RunDamageEnemy(ref List<Chara> koronesuki_dark_list, ref List<Chara> koronesuki_list)
        {
            for (int i = 0; i < koronesuki_dark_list.Count; i++)
            {
                Chara enemy = koronesuki_dark_list[i];

                // Only enemies at life 0 or below that also report IsAllowAction are handled; the
                // rest wait for a later frame.
                if (enemy.life <= 0 && enemy.IsAllowAction)
                {
                    Definition.IdChara id_chara = enemy.id_chara;

                    // A defeated koronesuki_dark turns friendly: it becomes a koronesuki with the
                    // matching friendly look and is added to both the filtered list, so it still
                    // runs this frame, and the field list.
                    if (id_chara == Definition.IdChara.koronesuki_dark)
                    {
                        enemy.is_enemy = false;
                        enemy.id_chara = Definition.IdChara.koronesuki;
                        enemy.id_pattern_action = 0;
                        enemy.graph_info = koronesuki_graph_info_array[enemy.id_action_init];
                        koronesuki_list.Add(enemy);
                        this.koronesuki_list.Add(enemy);
                        PlaySound(Definition.IdSound.change_koronesuki);
                    }

                    // Removed from the filtered list here and from the field list in
                    // RemoveKoronesukiDark, which counts help_counter from the id saved before the
                    // change above.
                    koronesuki_dark_list.RemoveAt(i);
                    RemoveKoronesukiDark(enemy, id_chara);

                    // Spreads dropped items around the centre. With 3 items C# integer division
                    // gives -1, so the speeds are -0.01, 0 and 0.01.
                    int item_offset = -enemy.item_list.Count / 2;

                    // Bosses do not drop their item_list here; a gorou boss gets a smoke burst
                    // scaled to its size instead.
                    if (enemy.is_boss)
                    {
                        if (enemy.id_chara == Definition.IdChara.gorou)
                        {
                            //煙を追加
                            for (int j = 0; j < 10; j++)
                            {
                                // Unlike AddEffectKemuri, puff size and spread scale with the
                                // boss's size.
                                float scale = enemy.size.x;
                                float size_wk = GetRandRange(0.45f, 1) * scale;

                                Chara wk = new Chara(
                                    VAdd(enemy.pos, VGet(GetRandRange(-0.35f, 0.35f) * scale, GetRandRange(-0.25f, 0.25f) * scale, 0)),
                                    VGet(size_wk, size_wk, 0),
                                    effect_graph_info_array[(int)Definition.IdEffectMapGraph.kemuri],
                                    false);

                                wk.is_gravity = false;
                                // The int overload of GetRandRange gives a whole lifetime from 60
                                // to 90 frames.
                                wk.auto_exist_frame_max = GetRandRange(60, 90);
                                wk.auto_speed = VGet(GetRandRange(-0.0075f, 0.0075f), GetRandRange(0.005f, 0.015f), 0);
                                effect_list.Add(wk);
                            }
                            PlaySound(Definition.IdSound.knockout_big);
                        }
                    }
                    else
                    {
                        foreach (Chara item in enemy.item_list)
                        {
                            item.pos = enemy.pos_center;
                            // Each item gets the next slot of the spread and joins item_list,
                            // where RunItem moves it.
                            item.auto_speed.x = item_offset++ * 0.01f;
                            item_list.Add(item);
                        }
                        AddEffectKemuri(enemy);
                        PlaySound(Definition.IdSound.knockout_koronesuki);
                    }

                    // Steps back because RemoveAt moved the next enemy into this index.
                    i--;
                }
            }

            // Resolves each player attack against every visible enemy; power and hit sound depend
            // on the attacker's id_chara and id_action.
            for (int i = 0; i < attack_list.Count; i++)
            {
                Chara attack = attack_list[i];
                bool is_remove = false;
                bool is_hit = false;
                bool is_break = false;
                float power;
                // Stays IdSound.length unless an id below sets a sound; PlaySound plays nothing
                // for ids of 37 or more.
                Definition.IdSound id_sound = Definition.IdSound.length;

                if (attack.id_chara == Definition.IdChara.korosan || attack.id_chara == Definition.IdChara.kedama)
                {
                    // Power per action: 3 gives 1, 4 gives 2, 5 gives 3 (5 for kedama), 6 and 12
                    // give 1, anything else 1.
                    if (attack.id_action == 3)
                    {
                        power = 1.0f;
                        id_sound = Definition.IdSound.attack0;
                    }
                    else if (attack.id_action == 4)
                    {
                        power = 2.0f;
                        id_sound = Definition.IdSound.attack1;
                    }
                    else if (attack.id_action == 5)
                    {
                        if (attack.id_chara == Definition.IdChara.kedama)
                        {
                            id_sound = Definition.IdSound.attack1;
                            power = 5.0f;
                        }
                        else
                        {
                            power = 3.0f;
                            id_sound = Definition.IdSound.attack2;
                        }
                    }
                    else if (attack.id_action == 6)
                    {
                        id_sound = Definition.IdSound.bone0;
                        power = 1.0f;
                    }
                    else if (attack.id_action == 12)
                    {
                        id_sound = Definition.IdSound.attack1;
                        power = 1.0f;
                    }
                    else
                    {
                        power = 1.0f;
                    }
                }
                else
                {
                    power = 1.0f;
                }

                for (int j = 0; j < koronesuki_dark_list.Count; j++)
                {
                    Chara enemy = koronesuki_dark_list[j];

                    // Detect tests the attack against this enemy. Every overlapping enemy is hit
                    // by the same attack, except action 6, which stops at the first.
                    if (enemy.Detect(attack))
                    {
                        int id_action;

                        if (enemy.is_boss)
                        {
                            // A boss in guard frames ignores the hit entirely and the attack
                            // carries on.
                            if (enemy.guard_frame > 0)
                            {
                                continue;
                            }

                            if (enemy.life > 0)
                            {
                                // The reaction is chosen from life before this hit. The top
                                // reaction applies when the attack centre lies between the enemy's
                                // bottom + 0.25 and its centre; other hits use the side reaction,
                                // and a boss already at 0 gets its knockout action.
                                if (enemy.pos_center.y > attack.pos_center.y && enemy.pos_bottom_center.y + 0.25f < attack.pos_center.y)
                                {
                                    id_action = (enemy.id_chara == Definition.IdChara.korosan_dark) ? 8 : 6;
                                }
                                else
                                {
                                    id_action = (enemy.id_chara == Definition.IdChara.korosan_dark) ? 9 : 6;
                                }
                            }
                            else
                            {
                                id_action = (enemy.id_chara == Definition.IdChara.korosan_dark) ? 10 : 7;
                            }

                            if (enemy.id_chara == Definition.IdChara.korosan_dark)
                            {
                                enemy.SetIdAction(id_action, korosan_dark_graph_info_array[id_action]);
                            }
                            else
                            {
                                enemy.SetIdAction(id_action, gorou_graph_info_array[id_action]);
                            }
                        }
                        else
                        {
                            // Action 12 against a koronesuki with initial action 0 gives action
                            // 25; otherwise each koronesuki look has its own hit action (17 to 20)
                            // and knockout action (21 to 24).
                            if (attack.id_action == 12 && enemy.id_action_init == 0)
                            {
                                id_action = 25;
                            }
                            else if (enemy.life > 0)
                            {
                                switch ((Definition.IdKoronesukiAction)enemy.id_action_init)
                                {
                                    case Definition.IdKoronesukiAction._0_b_stand_yari:
                                        id_action = 18;
                                        break;
                                    case Definition.IdKoronesukiAction._0_c_stand_hon:
                                        id_action = 19;
                                        break;
                                    case Definition.IdKoronesukiAction._0_d_stand_yan:
                                    case Definition.IdKoronesukiAction._0_e_stand_yan_bike:
                                        id_action = 20;
                                        break;
                                    default:
                                        id_action = 17;
                                        break;
                                }
                            }
                            else
                            {
                                switch ((Definition.IdKoronesukiAction)enemy.id_action_init)
                                {
                                    case Definition.IdKoronesukiAction._0_b_stand_yari:
                                        id_action = 22;
                                        break;
                                    case Definition.IdKoronesukiAction._0_c_stand_hon:
                                        id_action = 23;
                                        break;
                                    case Definition.IdKoronesukiAction._0_d_stand_yan:
                                    case Definition.IdKoronesukiAction._0_e_stand_yan_bike:
                                        id_action = 24;
                                        break;
                                    default:
                                        id_action = 21;
                                        break;
                                }
                            }

                            enemy.SetIdAction(id_action, koronesuki_dark_graph_info_array[id_action]);
                        }

                        enemy.Damage(attack, power, true);
                        is_hit = true;

                        if (attack.id_action == 6)
                        {
                            is_remove = true;
                            is_break = true;
                            break;
                        }
                    }
                }

                if (!is_remove)
                {
                    if (attack.id_action == 6)
                    {
                        is_break = attack.is_detect_block;
                        is_remove = !attack.is_camera_in_over || is_break;
                    }
                    else
                    {
                        is_remove = attack.auto_exist_frame >= attack.auto_exist_frame_max;
                    }
                }

                if (is_hit || is_break)
                {
                    PlaySound(id_sound);
                    if (!is_break)
                    {
                        Shock(0.2f, 500);
                    }
                }

                if (is_remove)
                {
                    if (is_break)
                    {
                        AddBreakCharaEffect(attack);
                    }
                    attack_list.RemoveAt(i);
                    i--;
                }
            }
        }

        void RunDamageKorosan(ref List<Chara> koronesuki_dark_list, ref int id_action, ref bool is_force_squat)
        {
            for (int i = 0; i < enemy_attack_list.Count; i++)
            {
                bool is_remove = false;
                Chara attack = enemy_attack_list[i];

                if (attack.is_gravity)
                {
                    if (attack.is_ground)
                    {
                        AddBreakCharaEffect(attack);
                        is_remove = true;
                    }
                }
                else
                {
                    is_remove = attack.auto_exist_frame >= attack.auto_exist_frame_max && attack.auto_exist_frame_max > 0;
                }

                if (is_remove || !attack.is_camera_in_over)
                {
                    enemy_attack_list.RemoveAt(i);
                    i--;
                }
            }

            if (is_cleared)
            {
                return;
            }

            int id_action_damage_top;
            int id_action_damage;
            GraphInfo[] graph_info_array;

            if (korosan.id_chara == Definition.IdChara.korosan)
            {
                id_action_damage_top = 8;
                id_action_damage = 9;
                graph_info_array = korosan_graph_info_array;
            }
            else
            {
                id_action_damage_top = 6;
                id_action_damage = 6;
                graph_info_array = kedama_graph_info_array;
            }

            if (korosan.damage_frame <= 0 && korosan.guard_frame <= 0 && korosan.life > 0 && korosan.muteki_frame <= 0)
            {
                bool is_damage = false;
                Chara damage_source = null;
                VECTOR damage_pos = VGet(0, 0, 0);

                for (int i = 0; i < enemy_attack_list.Count; i++)
                {
                    Chara attack = enemy_attack_list[i];
                    if (attack.DetectSimple(korosan))
                    {
                        if (attack.is_break_polygon)
                        {
                            AddBreakCharaEffect(attack);
                        }
                        damage_source = attack;
                        is_damage = true;
                        damage_pos = damage_source.pos_center;
                        enemy_attack_list.RemoveAt(i);
                        break;
                    }
                }

                if (!is_damage)
                {
                    foreach (Chara enemy in koronesuki_dark_list)
                    {
                        if (enemy.damage_frame <= 0)
                        {
                            if (enemy.Detect(korosan))
                            {
                                damage_source = enemy;
                                is_damage = true;
                                damage_pos = damage_source.pos_center;
                                break;
                            }

                            if (enemy.DetectSub(korosan, ref damage_pos))
                            {
                                damage_source = enemy;
                                is_damage = true;
                                break;
                            }
                        }
                    }
                }

                if (is_damage)
                {
                    if (is_force_squat || korosan.id_chara == Definition.IdChara.hosokoro)
                    {
                        korosan.Damage(damage_source, 5.0f, false);
                        if (korosan.life > 0)
                        {
                            korosan.Muteki();
                        }
                    }
                    else
                    {
                        if (korosan.pos_center.y > damage_pos.y && korosan.pos_bottom_center.y + 0.25f < damage_pos.y)
                        {
                            id_action = id_action_damage_top;
                        }
                        else
                        {
                            id_action = id_action_damage;
                        }
                        korosan.SetIdAction(id_action, graph_info_array[id_action]);
                        korosan.Damage(damage_source, 5.0f, true);
                    }

                    if (korosan.life <= 0)
                    {
                        if (korosan.id_chara == Definition.IdChara.kedama)
                        {
                            id_action = 7;
                        }
                        else
                        {
                            id_action = 10;
                        }

                        if (korosan.id_chara == Definition.IdChara.hosokoro)
                        {
                            korosan.SetIdAction(id_action, korosan_graph_info_array[id_action]);
                        }
                        else
                        {
                            korosan.SetIdAction(id_action, graph_info_array[id_action]);
                        }

                        PlaySound(Definition.IdSound.knockout);
                        Shock(0.5f, 1000);
                    }
                    else
                    {
                        PlaySound(Definition.IdSound.damage);
                        Shock(0.3f, 500);
                    }

                    SetChat(Definition.IdChat.damage);
                }
            }
        }

        void Draw(ref List<Block> block_list, ref List<Block> zblock_list, ref List<Chara> koronesuki_both_list, ref List<Chara> koronesuki_dark_list, ref List<Polygon> obj_list)
        {
            DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);
            DxLibDLL.DX.ClearDrawScreen();
            DxLibDLL.DX.SetDrawMode(DX_DRAWMODE_BILINEAR);

            SetCamera(camera_rate, true);

            DxLibDLL.DX.DrawBox(0, 0, CentX * 2, CentY * 2, background_color, TRUE);

            foreach (Block b in zblock_list)
            {
                b.Draw();
            }
            foreach (Block b in block_list)
            {
                b.Draw();
            }
            foreach (Polygon obj in obj_list)
            {
                if (obj.z >= 0)
                {
                    obj.Draw();
                }
            }
            foreach (Chara koronesuki in koronesuki_both_list)
            {
                koronesuki.Draw();
            }

            korosan.Draw();

            foreach (Polygon obj in obj_list)
            {
                if (obj.z < 0)
                {
                    obj.Draw();
                }
            }

            if (!is_guruguru2 && guest != null)
            {
                guest.Draw();
            }
            if (guest2 != null)
            {
                guest2.Draw();
            }

            foreach (Chara item in item_list)
            {
                ((Polygon)item).Draw();
            }
            foreach (Chara attack in enemy_attack_list)
            {
                ((Polygon)attack).Draw();
            }
            foreach (Chara attack in attack_list)
            {
                ((Polygon)attack).Draw();
            }
            foreach (Chara effect in effect_list)
            {
                ((Polygon)effect).Draw();
            }
            foreach (Polygon ball in ball_list)
            {
                ball.Draw();
            }
            foreach (Chara enemy in koronesuki_dark_list)
            {
                enemy.DrawLife();
            }

            DxLibDLL.DX.DrawGraph(5, 690, chat_graph_array[id_chat_0][id_chat_1], TRUE);

            if (id_shiji > 0)
            {
                float rate;
                if (shiji_frame < 30.0f)
                {
                    rate = shiji_frame / 30.0f;
                }
                else if (shiji_frame < shiji_frame_max - 30.0f)
                {
                    rate = 1.0f;
                }
                else
                {
                    rate = (shiji_frame_max - shiji_frame) / 30.0f;
                }

                DxLibDLL.DX.SetDrawBlendMode(DX_BLENDMODE_ALPHA, (int)(255 * rate));
                DxLibDLL.DX.DrawBoxAA(400, 600 + 120 * (1 - rate), 1280, 720, DxLibDLL.DX.GetColor(0, 0, 0), TRUE);
                DxLibDLL.DX.DrawGraphF(980, 470 + 120 * (1 - rate), shiji_graph_array[0], TRUE);

                if (id_shiji == 5 || id_shiji == 6)
                {
                    DxLibDLL.DX.DrawGraphF(450, 610 + 120 * (1 - rate), shiji_graph_array[id_shiji], TRUE);
                }
                else
                {
                    DxLibDLL.DX.DrawGraphF(450, 620 + 120 * (1 - rate), shiji_graph_array[id_shiji], TRUE);
                }
                DxLibDLL.DX.SetDrawBlendMode(DX_BLENDMODE_ALPHA, 255);
            }

            DxLibDLL.DX.DrawGraph(0, 10, signal_screen, TRUE);

            if (is_boss_signal)
            {
                DxLibDLL.DX.DrawTurnGraph(1030, 10, signal_boss_screen, TRUE);
            }

            foreach (Icon icon in icon_list)
            {
                icon.Draw();
            }

            if (is_guruguru2)
            {
                if (is_guruguru_shot)
                {
                    Screenshot();
                    DxLibDLL.DX.GraphFilter(screenshot, DX_GRAPH_FILTER_MONO, 0, 0);
                }
                is_guruguru_shot = false;

                DxLibDLL.DX.ClearDrawScreen();
                DxLibDLL.DX.DrawGraph(0, 0, screenshot, TRUE);

                if (guest != null)
                {
                    guest.Draw();
                }
            }

            if (is_guruguru)
            {
                for (int i = 0; i < 12; i++)
                {
                    float x = (float)Math.Cos((float)Math.PI / 6.0f * i) * 100 + CentX;
                    float y = (float)Math.Sin((float)Math.PI / 6.0f * i) * 100 + CentY;
                    int color = (int)(255 * (1 - (i + guruguru_frame / guruguru_frame_max * 12) % 12 / 12));
                    DxLibDLL.DX.DrawCircleAA(x, y, 12, 32, DxLibDLL.DX.GetColor(color, color, color));
                }

                guruguru_frame--;
                if (guruguru_frame < 0)
                {
                    guruguru_frame = guruguru_frame_max;
                }
            }
        }

        bool is_event_active
        {
            get
            {
                return id_event > 0;
            }
        }

        public void RunEvent()
        {
            if (korosan.life <= 0)
            {
                if (id_event != 999)
                {
                    id_event = 999;
                    id_event_status = 0;
                    is_allow_key_input = false;
                }

                if (korosan.id_graph >= 13)
                {
                    is_run_enable = false;
                }
            }
            else
            {
                for (int i = 0; i < event_list.Count; i++)
                {
                    EventProcess event_wk = event_list[i];
                    event_wk.Detect(korosan);

                    if (event_wk.is_active)
                    {
                        id_event = event_wk.id_event;

                        if (id_event == 200)
                        {
                            pos_stage_start = event_wk.pos;
                            SaveData();
                            id_event = 0;
                        }

                        id_event_status = 0;
                        event_list.RemoveAt(i);
                        is_allow_key_input = false;
                        event_frame = 0;
                        i--;
                    }
                }
            }

            if (!is_event_active)
            {
                return;
            }

            bool[] is_key_input_save_array = (bool[])is_key_input_array.Clone();

            if (!is_allow_key_input)
            {
                for (int i = 0; i < is_key_input_array.Length; i++)
                {
                    is_key_input_array[i] = false;
                }
            }

            if (event_frame > 0)
            {
                event_frame--;
                if (event_frame <= 0)
                {
                    id_event_status++;
                    event_frame = 0;
                }
                return;
            }

            float target_x;
            Chara chara_wk;
            List<GraphInfo> graph_handle_list;
            bool[] is_allow_direction;

            switch (id_event)
            {
                case 1:
                    switch (id_event_status)
                    {
                        case 0:
                            is_allow_key_input = false;
                            allow_move_line_0 = 0.0f;
                            allow_move_line_1 = 8.0f;

                            chara_wk = new Chara(VGet(4.5f, 0, 0), koronesuki_graph_info_array[0].size, koronesuki_graph_info_array[0], false);
                            chara_wk.is_enemy = true;
                            chara_wk.id_chara = Definition.IdChara.koronesuki;
                            for (int i = 0; i < 3; i++)
                            {
                                chara_wk.item_list.Add(new Chara(chara_wk.pos, item_graph_info_array[0].size, item_graph_info_array[0], false));
                            }
                            koronesuki_list.Add(chara_wk);

                            chara_wk = new Chara(VGet(1.0f, 0, 0), item_graph_info_array[2].size, item_graph_info_array[2], false);
                            obj_list.Add((Polygon)chara_wk);
                            chara_wk = new Chara(VGet(5.5f, 0, 0), item_graph_info_array[9].size, item_graph_info_array[9], false);
                            obj_list.Add((Polygon)chara_wk);
                            chara_wk = new Chara(VGet(6.5f, 0, 0), item_graph_info_array[5].size, item_graph_info_array[5], false);
                            obj_list.Add((Polygon)chara_wk);

                            graph_handle_list = new List<GraphInfo>();
                            graph_handle_list.Add(map_graph_info_array[1]);
                            is_allow_direction = new bool[6];
                            is_allow_direction[3] = true;
                            block_list.Add(new Block(VGet(8.0f, -0.01f, -0.5f), VGet(0.5f, 1.7f, 1.0f), is_allow_direction, Definition.IdSlope.flat, graph_handle_list.ToArray()));

                            camera_target_add = VGet(-2.0f, 0, 0);
                            SetCamera(1.0f, true);

                            if (is_title)
                            {
                                id_event_status = 99;
                            }
                            else
                            {
                                event_frame = 60;
                            }
                            break;
                        case 1:
                            is_key_input_array[5] = true;
                            event_frame = 30;
                            break;
                        case 2:
                            koronesuki_list.Last().Jump();
                            event_frame = 30;
                            break;
                        case 3:
                            is_key_input_array[5] = true;
                            event_frame = 30;
                            break;
                        case 4:
                            koronesuki_list.Last().Jump();
                            event_frame = 60;
                            break;
                        case 5:
                            event_frame = 60;
                            break;
                        case 6:
                            is_guruguru = true;
                            is_keybord = true;
                            PlaySound(Definition.IdSound.keybord);
                            event_frame = 60;
                            break;
                        case 7:
                            is_guruguru2 = true;
                            is_guruguru_shot = true;
                            is_run_enable = false;

                            guest = new Chara(korosan.pos, korosan_dark_graph_info_array[0].size, korosan_dark_graph_info_array[0], false);
                            guest.id_chara = Definition.IdChara.korosan_dark;
                            guest.is_enemy = true;
                            guest.is_right = true;
                            guest.Jump();
                            guest.id_pattern_action = 100;

                            DxLibDLL.DX.StopSoundMem(sound_array[31]);
                            PlaySound(Definition.IdSound.none);
                            id_event_status++;
                            break;
                        case 8:
                            guest.alpha_rate = 1.0f;
                            event_frame = 20;
                            break;
                        case 9:
                            guest.id_pattern_action = 0;
                            event_frame = 10;
                            break;
                        case 10:
                            guest.id_pattern_action = 100;
                            if (guest.x < obj_list[obj_list.Count - 3].x)
                            {
                                obj_list.RemoveAt(obj_list.Count - 3);
                                guest.id_pattern_action = 0;
                                is_guruguru_shot = true;
                                PlaySound(Definition.IdSound.item_food);
                                event_frame = 10;
                            }
                            break;
                        case 11:
                            guest.id_pattern_action = 101;
                            if (guest.x > obj_list[obj_list.Count - 2].x)
                            {
                                obj_list.RemoveAt(obj_list.Count - 2);
                                guest.id_pattern_action = 0;
                                is_guruguru_shot = true;
                                PlaySound(Definition.IdSound.item_food);
                                event_frame = 10;
                            }
                            break;
                        case 12:
                            guest.id_pattern_action = 101;
                            if (guest.x > obj_list[obj_list.Count - 1].x)
                            {
                                obj_list.RemoveAt(obj_list.Count - 1);
                                guest.id_pattern_action = 0;
                                block_list.RemoveAt(block_list.Count - 1);
                                PlaySound(Definition.IdSound.door);
                                is_guruguru_shot = true;
                                PlaySound(Definition.IdSound.item_food);
                                event_frame = 10;
                            }
                            break;
                        case 13:
                            guest.id_pattern_action = 101;
                            event_frame = 25;
                            break;
                        case 14:
                            guest = null;

                            graph_handle_list = new List<GraphInfo>();
                            graph_handle_list.Add(map_graph_info_array[1]);
                            is_allow_direction = new bool[6];
                            is_allow_direction[3] = true;
                            block_list.Add(new Block(VGet(8.0f, -0.01f, -0.5f), VGet(0.5f, 1.7f, 1.0f), is_allow_direction, Definition.IdSlope.flat, graph_handle_list.ToArray()));

                            PlaySound(Definition.IdSound.door);
                            event_frame = 20;
                            break;
                        case 15:
                            is_guruguru = false;
                            is_guruguru2 = false;
                            is_run_enable = true;
                            SetChat(Definition.IdChat.other);
                            PlaySound(Definition.IdSound.op);
                            event_frame = 20;
                            break;
                        case 16:
                            is_keybord = false;
                            event_frame = 20;
                            break;
                        case 17:
                            chara_wk = koronesuki_list.Last();
                            AddEffectKemuri(chara_wk);
                            PlaySound(Definition.IdSound.knockout_koronesuki);
                            chara_wk.id_chara = Definition.IdChara.koronesuki_dark;
                            chara_wk.graph_info = koronesuki_dark_graph_info_array[0];
                            chara_wk.id_pattern_action = 0;
                            chara_wk.life_max = 1.0f;
                            AddKoronesukiDark(chara_wk);
                            koronesuki_list.Remove(chara_wk);
                            event_frame = 30;
                            break;
                        case 18:
                            korosan.is_fixed_direction = true;
                            is_key_input_array[5] = true;
                            id_event_status++;
                            break;
                        case 19:
                            is_key_input_array[0] = true;
                            if (korosan.x < 1.0f)
                            {
                                id_event_status++;
                            }
                            break;
                        case 20:
                            id_shiji = 1;
                            korosan.is_right = true;
                            korosan.is_fixed_direction = false;
                            is_allow_key_input = true;
                            event_frame = 300;
                            break;
                        case 21:
                            id_shiji = 2;
                            event_frame = 30;
                            break;
                        case 22:
                            if (koronesuki_dark_list.Count <= 0)
                            {
                                block_list.RemoveAt(block_list.Count - 1);
                                PlaySound(Definition.IdSound.door);
                                event_frame = 1;
                            }
                            break;
                        case 23:
                            if (item_list.Count > 0)
                            {
                                foreach (Chara item in item_list)
                                {
                                    if (item.detect_right > allow_move_line_1)
                                    {
                                        item.pos = VGet(allow_move_line_1 - item.size.x, item.y, item.z);
                                    }
                                }
                            }
                            else
                            {
                                event_frame = 30;
                            }
                            break;
                        case 24:
                            id_event = 0;
                            break;
                        case 99:
                            if (!is_title)
                            {
                                id_event_status = 0;
                                event_frame = 60;
                            }
                            break;
                    }
                    break;

                case 10:
                    target_x = 102.0f;
                    switch (id_event_status)
                    {
                        case 1:
                            event_frame = 60;
                            break;
                        case 2:
                            PlaySound(Definition.IdSound.battle);
                            is_boss_signal = true;
                            boss.id_pattern_action = 2;
                            is_allow_key_input = true;
                            id_event_status++;
                            break;
                        case 3:
                            if (boss.life <= 0)
                            {
                                SetChat(Definition.IdChat.gekiha);
                                PlaySound(Definition.IdSound.action);
                                Shock(0.5f, 500);
                                guest = boss;
                                guest.id_pattern_action = 1;
                                is_boss_signal = false;
                                event_frame = 30;
                                is_allow_key_input = false;
                                is_allow_move_line = false;
                            }
                            else
                            {
                                event_frame = 0;
                            }
                            break;
                        case 4:
                            if (Math.Abs(korosan.x - target_x) > 0.5f)
                            {
                                if (korosan.x - target_x >= 0)
                                {
                                    is_key_input_array[0] = true;
                                }
                                else
                                {
                                    is_key_input_array[1] = true;
                                }
                                event_frame = 0;
                            }
                            else
                            {
                                korosan.Move(true, 0.0f);
                                event_frame = 30;
                            }
                            break;
                        case 5:
                            guest.id_pattern_action = 0;
                            event_frame = 30;
                            break;
                        case 6:
                            guest.id_pattern_action = 3;
                            event_frame = 0;
                            if (guest.pos.x >= guest.pos_init.x + 5.0f)
                            {
                                id_event_status++;
                            }
                            break;
                        case 7:
                            id_event = 0;
                            is_allow_key_input = true;
                            boss = null;
                            boss_reserve = null;
                            guest = null;
                            SetCameraTargetFixed(VGet(0, 0, 0), false);
                            break;
                        default:
                            if (boss == null)
                            {
                                boss = boss_reserve;
                                boss.life_max = 10.0f;
                                koronesuki_dark_list.Add(boss);
                                SetChat(Definition.IdChat.boss);
                            }

                            if (korosan.x < target_x)
                            {
                                is_key_input_array[1] = true;
                                event_frame = 0;
                            }
                            else
                            {
                                event_frame = 60;
                                SetCameraTargetFixed(VGet(target_x, 12.0f, 0), true);
                                is_allow_move_line = true;
                                allow_move_line_0 = 100.0f;
                                allow_move_line_1 = 110.0f;
                            }
                            break;
                    }
                    break;

                case 11:
                    id_shiji = 3;
                    id_event = 0;
                    is_allow_key_input = true;
                    is_key_input_array = is_key_input_save_array;
                    break;

                case 12:
                    id_shiji = 4;
                    id_event = 0;
                    is_allow_key_input = true;
                    is_key_input_array = is_key_input_save_array;
                    break;

                case 20:
                    target_x = 160.0f;
                    switch (id_event_status)
                    {
                        case 1:
                            event_frame = 60;
                            break;
                        case 2:
                            PlaySound(Definition.IdSound.battle);
                            SetChat(Definition.IdChat.boss);
                            boss = guest;
                            guest = null;
                            koronesuki_dark_list.Add(boss);
                            is_boss_signal = true;
                            boss.id_pattern_action = 4;
                            is_allow_key_input = true;
                            id_event_status++;
                            break;
                        case 3:
                            if (boss.life <= 0)
                            {
                                SetChat(Definition.IdChat.gekiha);
                                PlaySound(Definition.IdSound.action);
                                Shock(0.5f, 500);
                                guest = boss;
                                guest.id_pattern_action = 1;
                                is_boss_signal = false;
                                event_frame = 30;
                                is_allow_key_input = false;
                            }
                            else
                            {
                                event_frame = 0;
                            }
                            break;
                        case 4:
                            if (Math.Abs(korosan.x - target_x) > 0.5f)
                            {
                                if (korosan.x - target_x >= 0)
                                {
                                    is_key_input_array[0] = true;
                                }
                                else
                                {
                                    is_key_input_array[1] = true;
                                }
                                event_frame = 0;
                            }
                            else
                            {
                                korosan.Move(true, 0.0f);
                                event_frame = 30;
                            }
                            break;
                        case 5:
                            guest.id_pattern_action = 0;
                            event_frame = 30;
                            break;
                        case 6:
                            guest.id_pattern_action = 5;
                            event_frame = 0;
                            if (guest.id_action_status >= 3)
                            {
                                id_event_status++;
                                boss = null;
                                boss_reserve = null;
                                guest = null;
                            }
                            break;
                        case 7:
                            event_frame = 60;
                            break;
                        case 8:
                            target_x = 163.5f;
                            if (Math.Abs(korosan.x - target_x) > 0.5f)
                            {
                                if (korosan.x - target_x >= 0)
                                {
                                    is_key_input_array[0] = true;
                                }
                                else
                                {
                                    is_key_input_array[1] = true;
                                }
                                event_frame = 0;
                            }
                            else
                            {
                                korosan.Move(true, 0.0f);
                                event_frame = 30;
                            }
                            break;
                        case 9:
                            is_key_input_array[6] = true;
                            event_frame = 360;
                            break;
                        case 10:
                            id_event = 0;
                            is_allow_key_input = true;
                            is_allow_move_line = false;
                            SetCameraTargetFixed(VGet(0, 0, 0), false);
                            LoadMap();
                            DrawChangeScreen(true);
                            is_next_map = true;
                            break;
                        default:
                            if (guest == null)
                            {
                                guest = boss_reserve;
                                guest.life_max = 15.0f;
                            }

                            if (korosan.x < target_x)
                            {
                                is_key_input_array[1] = true;
                                event_frame = 0;
                            }
                            else
                            {
                                event_frame = 60;
                                SetCameraTargetFixed(VGet(target_x, 7.0f, 0), true);
                                is_allow_move_line = true;
                                allow_move_line_0 = 157.8f;
                                allow_move_line_1 = 168.0f;
                            }
                            break;
                    }
                    break;

                case 21:
                    id_shiji = 5;
                    id_event = 0;
                    is_allow_key_input = true;
                    is_key_input_array = is_key_input_save_array;
                    break;

                case 30:
                    switch (id_event_status)
                    {
                        case 1:
                            if (boss.life <= 0)
                            {
                                SetChat(Definition.IdChat.gekiha);
                                PlaySound(Definition.IdSound.none);
                                Shock(0.5f, 500);
                                guest = boss;
                                boss = null;
                                guest.id_pattern_action = 1;

                                chara_wk = new Chara(VGet(34.0f, 12.5f, 0.5f), map_graph_info_array[2].size, map_graph_info_array[2], false);
                                obj_list.Add((Polygon)chara_wk);
                                chara_wk = new Chara(VGet(36.0f, 11.5f, 0.25f), map_graph_info_array[19].size, map_graph_info_array[19], false);
                                obj_list.Add((Polygon)chara_wk);

                                is_allow_key_input = false;
                                is_boss_signal = false;
                                event_frame = 90;
                            }
                            else
                            {
                                is_allow_key_input = true;
                                boss.id_pattern_action = 6;
                            }
                            break;
                        case 2:
                            if (guest.x < 34.0f)
                            {
                                is_allow_move_line = false;
                                guest.id_pattern_action = 31;
                            }
                            else
                            {
                                guest.id_pattern_action = 30;
                                korosan.Move(true, 0.0f);
                                SetCameraTargetFixed(VGet(33.0f, 11.5f, 0), true);
                                event_frame = 30;
                            }
                            break;
                        case 3:
                            guest.Jump();
                            obj_list.Last().graph_info = map_graph_info_array[20];
                            obj_list[obj_list.Count - 2].graph_info = map_graph_info_array[5];
                            PlaySound(Definition.IdSound.glass);
                            Shock(0.3f, 500);
                            event_frame = 10;
                            break;
                        case 4:
                            guest = null;
                            event_frame = 30;
                            break;
                        case 5:
                            SetCameraTargetFixed(VGet(0, 0, 0), false);
                            obj_list.Last().graph_info = map_graph_info_array[19];
                            event_frame = 30;
                            break;
                        case 6:
                            is_allow_key_input = true;
                            id_event = 0;
                            break;
                        default:
                            if (boss == null)
                            {
                                SetChat(Definition.IdChat.boss);
                                boss = boss_reserve;
                                boss.life_max = 30.0f;
                                koronesuki_dark_list.Add(boss);
                            }

                            if (korosan.is_ground)
                            {
                                PlaySound(Definition.IdSound.battle);
                                allow_move_line_0 = 20.0f;
                                allow_move_line_1 = 30.0f;
                                is_allow_move_line = true;
                                is_boss_signal = true;
                                SetCameraTargetFixed(VGet(22.0f, 11.5f, 0), true);
                                event_frame = 30;
                            }
                            break;
                    }
                    break;

                case 31:
                    switch (id_event_status)
                    {
                        case 1:
                            is_allow_key_input = false;
                            is_ojigi = true;
                            event_frame = 90;
                            break;
                        case 2:
                            event_frame = 20;
                            break;
                        case 3:
                            is_key_input_array[5] = true;
                            event_frame = 10;
                            break;
                        case 4:
                            is_allow_key_input = true;
                            LoadMap();
                            DrawChangeScreen(true);
                            is_next_map = true;
                            break;
                        default:
                            is_allow_key_input = false;
                            event_frame = 30;
                            break;
                    }
                    break;

                case 40:
                    switch (id_event_status)
                    {
                        case 0:
                            if (boss == null)
                            {
                                SetChat(Definition.IdChat.boss);
                                boss = boss_reserve;
                                koronesuki_dark_list.Add(boss);
                                boss_reserve = null;
                                event_frame = 90;
                            }
                            break;
                        case 1:
                            boss.id_pattern_action = 40;
                            PlaySound(Definition.IdSound.gakki0);
                            event_frame = 120;
                            break;
                        case 2:
                            SetChat(Definition.IdChat.damage);
                            guest = new Chara(boss.pos, gorou_graph_info_array[0].size, gorou_graph_info_array[0], false);
                            guest.is_boss = true;
                            guest.id_chara = Definition.IdChara.gorou;
                            guest.id_pattern_action = 0;
                            guest.is_fixed_direction = true;
                            guest.alpha_rate = 0.0f;
                            guest.sub_auto_action_frame_max = 120.0f;
                            guest.size = VScale(guest.graph_info.size, 2.0f * (0.5f + 0.5f * (1.0f - guest.sub_auto_action_frame / guest.sub_auto_action_frame_max)));
                            PlaySound(Definition.IdSound.trans);
                            Shock(0.5f, 2000);
                            event_frame = 60;
                            break;
                        case 3:
                            PlaySound(Definition.IdSound.battle);
                            is_boss_signal = true;
                            id_event_status++;
                            break;
                        case 4:
                            if (guest.sub_auto_action_frame % 8 >= 4)
                            {
                                boss.alpha_rate = 0.1f;
                                guest.alpha_rate = 0.5f;
                            }
                            else
                            {
                                boss.alpha_rate = 0.5f;
                                guest.alpha_rate = 0.1f;
                            }
                            guest.size = VScale(guest.graph_info.size, 4.0f * (0.2f + 0.8f * (1.0f - guest.sub_auto_action_frame / guest.sub_auto_action_frame_max)));

                            if (guest.sub_auto_action_frame > 0)
                            {
                                guest.sub_auto_action_frame--;
                            }
                            else
                            {
                                SetChat(Definition.IdChat.damage);
                                boss.alpha_rate = 0.0f;
                                guest.alpha_rate = 1.0f;
                                koronesuki_dark_list.Remove(boss);
                                boss = guest;
                                koronesuki_dark_list.Add(boss);
                                guest = null;
                                is_key_input_array[5] = true;

                                guest = new Chara(VGet(160.0f, 0, 0), hosoinu_graph_info_array[0].size, hosoinu_graph_info_array[0], false);
                                guest.id_chara = Definition.IdChara.hosoinu;
                                guest.is_right = true;
                                guest.Move(false, 0.0f);
                                guest.id_pattern_action = 1;
                                id_event_status++;
                            }
                            break;
                        case 5:
                            if (guest.x <= korosan.x + 3.0f)
                            {
                                is_key_input_array[5] = true;
                                id_event_status++;
                            }
                            break;
                        case 6:
                            if (guest.x <= korosan.x)
                            {
                                guest.id_pattern_action = 0;
                                guest = null;
                                korosan.id_chara = Definition.IdChara.hosokoro;
                                korosan.graph_info = korosan_graph_info_array[17];
                                korosan.Move(false, 0.0f);
                                id_event_status++;
                                boss.id_pattern_action = 1;
                                camera_target_add = VGet(-2.0f, 0, 0);
                            }
                            break;
                        case 7:
                            if (korosan.x > 60.0f)
                            {
                                is_allow_key_input = true;
                                is_key_input_array[0] = true;
                                is_key_input_array[1] = false;

                                for (int i = 0; i < koronesuki_dark_list.Count; i++)
                                {
                                    chara_wk = koronesuki_dark_list[i];
                                    if (chara_wk.id_chara == Definition.IdChara.koronesuki_dark && VSize(VSub(boss.pos_bottom_center, chara_wk.pos_center)) < 3.0f)
                                    {
                                        if (chara_wk.life > 0)
                                        {
                                            PlaySound(Definition.IdSound.attack1);
                                        }
                                        chara_wk.Damage(boss, 3.0f, true);
                                        chara_wk.SetIdAction(24, koronesuki_dark_graph_info_array[24]);
                                    }
                                }
                                event_frame = 0;
                            }
                            else
                            {
                                is_allow_key_input = false;
                                is_key_input_array[5] = true;
                                korosan.id_chara = Definition.IdChara.korosan;
                                korosan.Move(true, 0.0f);
                                boss.id_pattern_action = 0;
                                item_list.Add(LoadItem(Definition.IdItem.gakki, boss.pos_center));

                                guest = new Chara(korosan.pos, hosoinu_graph_info_array[0].size, hosoinu_graph_info_array[0], false);
                                guest.id_chara = Definition.IdChara.hosoinu;
                                guest.is_right = true;
                                guest.Move(true, 0.0f);
                                guest.id_pattern_action = 2;
                                guest.item_list.Add(item_list.Last());
                                id_event_status++;
                            }

                            if (koronesuki_list.Count > 0)
                            {
                                koronesuki_list.Clear();
                            }
                            break;
                        case 8:
                            if (koronesuki_list.Count > 0)
                            {
                                koronesuki_list.Clear();
                            }

                            if (guest.x >= boss.pos_center.x)
                            {
                                guest.Move(false, 0.0f);
                                guest.id_pattern_action = 1;
                                _is_allow_big = false;
                                id_event_status++;
                            }
                            break;
                        case 9:
                            if (is_allow_big)
                            {
                                camera_target_add = VGet(0, 0, 0);
                                PlaySound(Definition.IdSound.none);
                                event_frame = 10;
                            }
                            else
                            {
                                guest.item_list.Last().pos = guest.pos;
                            }
                            break;
                        case 10:
                            guest.id_pattern_action = 0;
                            guest.Move(true, 0.0f);
                            is_gakki = true;
                            PlaySound(Definition.IdSound.gakki1);
                            event_frame = 60;
                            break;
                        case 11:
                            guest2 = new Chara(korosan.pos, kedama_graph_info_array[0].size, kedama_graph_info_array[0], false);
                            guest2.sub_auto_action_frame_max = 120.0f;
                            guest2.is_enemy = false;
                            guest2.id_chara = Definition.IdChara.kedama;
                            guest2.is_right = true;
                            guest2.is_fixed_direction = true;
                            guest2.jump_counter_max = 1.0f;
                            guest2.alpha_rate = 0.0f;
                            guest2.life_max = korosan.life_max;
                            guest2.life = korosan.life;
                            SetChat(Definition.IdChat.nice);
                            PlaySound(Definition.IdSound.trans);
                            Shock(0.5f, 2000);
                            id_event_status++;
                            break;
                        case 12:
                            guest.id_pattern_action = 1;
                            if (guest2.sub_auto_action_frame % 8 >= 4)
                            {
                                korosan.alpha_rate = 0.1f;
                                guest2.alpha_rate = 0.5f;
                            }
                            else
                            {
                                korosan.alpha_rate = 0.5f;
                                guest2.alpha_rate = 0.1f;
                            }
                            guest2.pos = VAdd(korosan.pos, VGet(-6.0f * (1.0f - guest2.sub_auto_action_frame / guest2.sub_auto_action_frame_max), 0, 0));
                            guest2.size = VScale(guest2.graph_info.size, 4.0f * (0.2f + 0.8f * (1.0f - guest2.sub_auto_action_frame / guest2.sub_auto_action_frame_max)));

                            if (guest2.sub_auto_action_frame > 0)
                            {
                                guest2.sub_auto_action_frame--;
                            }
                            else
                            {
                                korosan.alpha_rate = 0.0f;
                                guest2.alpha_rate = 1.0f;
                                korosan = guest2;
                                guest = null;
                                guest2 = null;
                                is_key_input_array[5] = true;
                                is_kedama = true;
                                koronesuki_list.Clear();
                                id_event_status++;
                                PlaySound(Definition.IdSound.battle);
                            }
                            break;
                        case 13:
                            is_allow_key_input = true;
                            allow_move_line_0 = korosan.x - 6.0f;
                            allow_move_line_1 = korosan.x + 24.0f;
                            is_allow_move_line = true;
                            is_gakki = false;
                            SetCameraTargetFixed(korosan.pos, true);
                            event_frame = 30;
                            break;
                        case 14:
                            boss.id_pattern_action = 2;
                            boss.life_max = 30.0f;
                            boss.jump_counter_max = 1.0f;
                            boss.pos_init = boss.pos;
                            id_event_status++;
                            break;
                        case 15:
                            if (boss.life <= 0)
                            {
                                SetChat(Definition.IdChat.gekiha);
                                PlaySound(Definition.IdSound.none);
                                Shock(0.5f, 500);
                                korosan.sub_auto_action_frame_max = 120.0f;
                                korosan.Jump();
                                is_allow_key_input = false;
                                event_frame = 60;
                            }
                            break;
                        case 16:
                            korosan.pos = VAdd(korosan.pos, VGet(0.02f, 0.07f, 0));
                            korosan.size = VScale(korosan.graph_info.size, 4.0f * (0.5f + 0.5f * korosan.sub_auto_action_frame / korosan.sub_auto_action_frame_max));
                            korosan.alpha_rate = korosan.sub_auto_action_frame / korosan.sub_auto_action_frame_max;
                            korosan.sub_auto_action_frame--;

                            if (korosan.sub_auto_action_frame <= 0)
                            {
                                SetChat(Definition.IdChat.gekiha);
                                is_boss_signal = false;

                                float life = korosan.life;
                                float life_max = korosan.life_max;

                                guest = new Chara(VAdd(korosan.pos_init, VGet(0, 5.0f, 0)), korosan_graph_info_array[0].size, korosan_graph_info_array[0], false);
                                guest.id_chara = Definition.IdChara.korosan;
                                guest.is_right = true;
                                guest.is_enemy = false;
                                guest.life_max = life_max;
                                guest.life = life;
                                korosan = guest;
                                guest = null;
                                boss = null;

                                guest = new Chara(VAdd(korosan.pos, VGet(3.0f, 0, 0)), korosan_dark_graph_info_array[0].size, korosan_dark_graph_info_array[0], false);
                                guest.id_chara = Definition.IdChara.korosan_dark;
                                guest.is_enemy = true;
                                guest.is_right = true;
                                guest.id_pattern_action = 1;

                                is_kedama = false;
                                SetCameraTargetFixed(korosan.pos, false);
                                id_event_status++;
                            }
                            break;
                        case 17:
                            if (guest.is_ground)
                            {
                                guest.id_pattern_action = 41;
                                guest.sub_auto_action_frame_max = 180.0f;
                                id_event_status++;
                            }
                            break;
                        case 18:
                            PlaySound(Definition.IdSound.op);
                            guest.id_pattern_action = 41;
                            guest.alpha_rate = guest.sub_auto_action_frame / guest.sub_auto_action_frame_max;
                            guest.sub_auto_action_frame--;

                            if (guest.sub_auto_action_frame <= 0)
                            {
                                guest = null;

                                for (int i = 0; i < 16; i++)
                                {
                                    GraphInfo graph_info_wk;
                                    int id_pattern_action;

                                    switch (GetRand(10))
                                    {
                                        case 3:
                                            graph_info_wk = koronesuki_graph_info_array[4];
                                            id_pattern_action = 3;
                                            break;
                                        case 4:
                                            graph_info_wk = koronesuki_graph_info_array[0];
                                            id_pattern_action = 1;
                                            break;
                                        case 5:
                                            graph_info_wk = koronesuki_graph_info_array[0];
                                            id_pattern_action = 6;
                                            break;
                                        case 6:
                                            graph_info_wk = koronesuki_graph_info_array[1];
                                            id_pattern_action = 3;
                                            break;
                                        case 7:
                                            graph_info_wk = koronesuki_graph_info_array[1];
                                            id_pattern_action = 99;
                                            break;
                                        case 8:
                                        case 9:
                                            graph_info_wk = koronesuki_graph_info_array[2];
                                            id_pattern_action = 4;
                                            break;
                                        default:
                                            graph_info_wk = koronesuki_graph_info_array[0];
                                            id_pattern_action = 99;
                                            break;
                                    }

                                    Chara koronesuki_wk = new Chara(
                                        VAdd(korosan.pos, VGet(i * 0.75f - 3.0f + GetRandRange(-0.1f, 1.0f), GetRandRange(5.0f, 10.0f), 0)),
                                        graph_info_wk.size, graph_info_wk, false);
                                    koronesuki_wk.id_chara = Definition.IdChara.koronesuki;
                                    koronesuki_wk.id_pattern_action = id_pattern_action;
                                    koronesuki_list.Add(koronesuki_wk);
                                }

                                allow_move_line_0 = korosan.x - 2.0f;
                                allow_move_line_1 = korosan.x + 8.0f;
                                is_allow_move_line = true;
                                is_allow_key_input = true;
                                SetCameraTargetFixed(korosan.pos, true);
                                event_frame = 60;
                            }
                            break;
                        case 19:
                            id_event = 0;
                            is_cleared = true;
                            id_shiji = 8;
                            Shock(0.5f, 1000);
                            break;
                    }
                    break;

                case 999:
                    switch (id_event_status)
                    {
                        case 0:
                            event_frame = 180;
                            break;
                        case 1:
                            {
                                is_boss_signal = false;
                                next_map_filepath = current_map_filename;
                                is_continue = true;

                                long play_frame_counter_save = play_frame_counter;
                                float life_max_save = korosan.life_max;
                                float help_counter_save = help_counter_pre;

                                LoadMap();
                                DrawChangeScreen(true);
                                is_next_map = true;

                                help_counter = help_counter_save;
                                help_counter_pre = help_counter_save;
                                gameover_counter++;
                                play_frame_counter = play_frame_counter_save;

                                if (life_max_save + 20.0f < 200.0f)
                                {
                                    korosan.life_max = life_max_save + 20.0f;
                                }
                                korosan.life = korosan.life_max;

                                SaveData();
                                id_event = 0;
                            }
                            break;
                    }
                    break;
            }
        }

        Chara LoadItem(Definition.IdItem id_item, VECTOR pos)
        {
            Chara item = new Chara(pos, item_graph_info_array[(int)id_item].size, item_graph_info_array[(int)id_item], false);
            item.id_item = (int)id_item;
            return item;
        }

        void RunGetItem()
        {
            for (int i = 0; i < item_list.Count; i++)
            {
                Chara item = item_list[i];

                if (item.DetectSimple(korosan))
                {
                    icon_list.Add(new Icon(ConvWorldPosToScreenPos(VAdd(item.pos, VGet(0, item.size.y, 0))), item.graph_info, item.id_item));
                    item_list.RemoveAt(i);

                    switch ((Definition.IdItem)item.id_item)
                    {
                        case Definition.IdItem.yubi:
                            PlaySound(Definition.IdSound.item_yubi);
                            SetChat(Definition.IdChat.item_yubi);
                            break;
                        case Definition.IdItem.banana:
                        case Definition.IdItem.gakki:
                        case Definition.IdItem.tree:
                            PlaySound(Definition.IdSound.item_get);
                            Shock(0.3f, 500);
                            SetChat(Definition.IdChat.nice);
                            break;
                        default:
                            PlaySound(Definition.IdSound.item_food);
                            SetChat(Definition.IdChat.item_food);
                            break;
                    }

                    i--;
                }
            }

            for (int i = 0; i < icon_list.Count; i++)
            {
                Icon icon = icon_list[i];
                VECTOR target;

                switch (icon.id_item)
                {
                    case 0:
                    case 3:
                        target = VGet(60, 210, 0);
                        break;
                    case 2:
                        target = VGet(30, 30, 0);
                        id_shiji = 6;
                        break;
                    case 9:
                        target = VGet(115, 30, 0);
                        id_shiji = 7;
                        break;
                    case 5:
                        target = VGet(195, 30, 0);
                        break;
                    default:
                        target = VGet(125, 90, 0);
                        break;
                }

                VECTOR diff = VSub(target, icon.pos);

                if (VSize(diff) < 30.0f)
                {
                    switch (icon.id_item)
                    {
                        case 0:
                            yubi_counter++;
                            break;
                        case 3:
                            yubi_counter += 5;
                            break;
                        case 2:
                            is_allow_jumpjump = true;
                            break;
                        case 9:
                            is_allow_guard = true;
                            break;
                        case 5:
                            is_allow_big = true;
                            break;
                        default:
                            life_counter += (int)(life_counter_max * 0.25f);
                            break;
                    }

                    icon_list.RemoveAt(i);
                    i--;
                }
                else
                {
                    icon.pos = VAdd(icon.pos, VScale(diff, 0.1f));
                }
            }
        }

        void RunItem(ref List<Block> block_list)
        {
            foreach (Chara item in item_list)
            {
                item.pos = VAdd(item.pos, item.auto_speed);
                item.Air();
                foreach (Block b in block_list)
                {
                    b.Detect(item);
                }
                item.Bound();
            }
        }

        public void Run()
        {
            while (DxLibDLL.DX.ProcessMessage() == 0)
            {
                if (DxLibDLL.DX.GetWindowUserCloseFlag(TRUE) == TRUE && IsExitWindow())
                {
                    return;
                }

                stopwatch.Restart();

                if (change_screen_frame <= 0)
                {
                    if (DxLibDLL.DX.GetJoypadNum() > 0)
                    {
                        for (int i = 0; i < is_key_input_array.Length; i++)
                        {
                            is_key_input_pre_array[i] = is_key_input_array[i];

                            if (i != 11)
                            {
                                is_key_input_array[i] = DxLibDLL.DX.CheckHitKey(id_key_input_array[i]) == TRUE;
                            }
                            else
                            {
                                is_key_input_array[i] = false;
                            }

                            if (id_pad_input_array[i] >= 0)
                            {
                                is_key_input_array[i] |= (DxLibDLL.DX.GetJoypadInputState(DX_INPUT_PAD1) & id_pad_input_array[i]) != 0;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < is_key_input_array.Length; i++)
                        {
                            is_key_input_pre_array[i] = is_key_input_array[i];
                            is_key_input_array[i] = DxLibDLL.DX.CheckHitKey(id_key_input_array[i]) == TRUE;
                        }
                    }
                }

                if (menu_scroll_frame <= 0 && korosan.life > 0)
                {
                    for (int i = 0; i < is_key_input_array.Length; i++)
                    {
                        is_menu_key_input_pre_array[i] = is_menu_key_input_array[i];
                        is_menu_key_input_array[i] = is_key_input_array[i];
                    }

                    if (is_title || is_pause)
                    {
                        bool is_decide = false;

                        if (!is_title && is_menu_key_input_array[9] && !is_menu_key_input_pre_array[9])
                        {
                            is_decide = true;
                            id_menu = 0;
                        }
                        else if (is_menu_key_input_array[2] && !is_menu_key_input_pre_array[2])
                        {
                            if (id_menu > 0 && id_menu <= 2)
                            {
                                id_menu--;
                                PlaySound(Definition.IdSound.menu_select);
                            }
                        }
                        else if (is_menu_key_input_array[3] && !is_menu_key_input_pre_array[3])
                        {
                            if (id_menu >= 0 && id_menu < 2)
                            {
                                id_menu++;
                                PlaySound(Definition.IdSound.menu_select);
                            }
                        }
                        else
                        {
                            is_decide = is_menu_key_input_array[4] && !is_menu_key_input_pre_array[4];
                            if (DxLibDLL.DX.GetJoypadNum() > 0)
                            {
                                is_decide |= is_menu_key_input_array[11] && !is_menu_key_input_pre_array[11];
                            }
                        }

                        if (is_decide)
                        {
                            if (is_title)
                            {
                                switch (id_menu)
                                {
                                    case 0:
                                        menu_scroll_frame = menu_scroll_frame_max;
                                        break;
                                    case 1:
                                        if (File.Exists(Environment.CurrentDirectory + @"/savedata/save.dat"))
                                        {
                                            is_continue = true;
                                            LoadMap();
                                            DrawChangeScreen(true);
                                        }
                                        else
                                        {
                                            is_decide = false;
                                        }
                                        break;
                                    case 2:
                                        if (IsExitWindow())
                                        {
                                            return;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                switch (id_menu)
                                {
                                    case 0:
                                        menu_scroll_frame = menu_scroll_frame_max;
                                        break;
                                    case 1:
                                        is_title = true;
                                        is_pause = false;
                                        LoadMap();
                                        DrawChangeScreen(true);
                                        continue;
                                    case 2:
                                        if (IsExitWindow())
                                        {
                                            return;
                                        }
                                        break;
                                }
                            }

                            if (is_decide)
                            {
                                PlaySound(Definition.IdSound.menu_decide);
                            }
                            else
                            {
                                PlaySound(Definition.IdSound.menu_cancel);
                            }
                        }
                    }
                    else if (is_menu_key_input_array[9] && !is_menu_key_input_pre_array[9])
                    {
                        menu_scroll_frame = menu_scroll_frame_max;
                        id_menu = 0;
                        Screenshot();
                        PlaySound(Definition.IdSound.menu_decide);
                    }
                }

                bool is_menu = is_pause || menu_scroll_frame > 0;

                if (is_menu)
                {
                    if (!is_title && !is_cleared)
                    {
                        DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);
                        DxLibDLL.DX.DrawGraph(0, 0, screenshot, TRUE);
                        DrawMenu();
                    }

                    if (menu_scroll_frame > 0)
                    {
                        menu_scroll_frame--;

                        if (menu_scroll_frame <= 1.0f)
                        {
                            menu_scroll_frame = 0;

                            for (int i = 0; i < is_key_input_array.Length; i++)
                            {
                                is_menu_key_input_array[i] = false;
                            }

                            if (is_title)
                            {
                                is_title = false;
                                is_pause = false;
                            }
                            else if (is_pause)
                            {
                                is_pause = false;
                            }
                            else
                            {
                                is_pause = true;
                            }
                        }
                    }
                }

                List<Chara> koronesuki_both_list_wk = new List<Chara>();
                List<Chara> koronesuki_list_wk = new List<Chara>();
                List<Chara> koronesuki_dark_list_wk = new List<Chara>();
                List<Block> block_list_wk = new List<Block>();
                List<Block> zblock_list_wk = new List<Block>();
                List<Polygon> obj_list_wk = new List<Polygon>();

                DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);
                SetCamera(1.0f, false);

                foreach (Chara enemy in koronesuki_dark_list)
                {
                    if (enemy.is_camera_in_over)
                    {
                        koronesuki_dark_list_wk.Add(enemy);
                        koronesuki_both_list_wk.Add(enemy);
                    }
                }
                foreach (Chara koronesuki in koronesuki_list)
                {
                    if (koronesuki.is_camera_in_over || is_cleared)
                    {
                        koronesuki_list_wk.Add(koronesuki);
                        koronesuki_both_list_wk.Add(koronesuki);
                    }
                }
                foreach (Block b in block_list)
                {
                    if (b.is_camera_in_over)
                    {
                        block_list_wk.Add(b);
                    }
                }
                foreach (Block b in zblock_list)
                {
                    if (b.is_camera_in_over)
                    {
                        zblock_list_wk.Add(b);
                    }
                }
                foreach (Polygon obj in obj_list)
                {
                    if (obj.is_camera_in_over)
                    {
                        obj_list_wk.Add(obj);
                    }
                }

                if (is_title || !is_menu)
                {
                    if (korosan.x >= next_map_line)
                    {
                        LoadMap();
                        DrawChangeScreen(true);
                        continue;
                    }

                    Definition.IdKorosanAction id_korosan_action = (Definition.IdKorosanAction)korosan.id_action;
                    bool is_force_squat = korosan.is_head &&
                        (id_korosan_action == Definition.IdKorosanAction.squat0 || id_korosan_action == Definition.IdKorosanAction.squat1);

                    if (is_run_event_enable)
                    {
                        RunEvent();

                        if (is_guruguru_shot)
                        {
                            block_list_wk = block_list;
                            obj_list_wk = obj_list;
                        }

                        if (is_next_map)
                        {
                            is_next_map = false;
                            continue;
                        }
                    }

                    if (is_run_enable)
                    {
                        RunBlock(ref block_list_wk);
                        RunGetItem();
                        RunDamage(ref koronesuki_dark_list_wk, ref koronesuki_list_wk, ref id_korosan_action, ref is_force_squat);
                    }

                    RunChara(koronesuki_dark_list_wk, koronesuki_list_wk, ref block_list_wk);

                    if (is_run_enable)
                    {
                        RunAttack(ref block_list_wk);
                        RunItem(ref block_list_wk);
                        RunEffect(ref block_list_wk);
                    }

                    if (is_refresh_signal)
                    {
                        RunSignalScreen(true);
                    }
                    if (is_refresh_signal_boss)
                    {
                        RunSignalScreen(false);
                    }

                    if (id_event != 1)
                    {
                        SetCamera(1.0f, false);
                        block_list_wk.Clear();
                        zblock_list_wk.Clear();

                        foreach (Block b in block_list)
                        {
                            if (b.is_camera_in)
                            {
                                block_list_wk.Add(b);
                            }
                        }
                        foreach (Block b in zblock_list)
                        {
                            if (b.is_camera_in)
                            {
                                zblock_list_wk.Add(b);
                            }
                        }
                    }

                    Draw(ref block_list_wk, ref zblock_list_wk, ref koronesuki_both_list_wk, ref koronesuki_dark_list_wk, ref obj_list_wk);

                    if (is_run_enable)
                    {
                        RunChat();
                    }
                }

                if (is_guruguru_shot)
                {
                    is_guruguru_shot = false;
                }

                if (is_cleared)
                {
                    DrawCleared();
                    if (is_pause || menu_scroll_frame > 0)
                    {
                        DxLibDLL.DX.DrawGraph(0, 0, screenshot, TRUE);
                        DrawMenu();
                    }
                }
                else
                {
                    if (play_frame_counter < long.MaxValue)
                    {
                        play_frame_counter++;
                    }
                    if (is_title)
                    {
                        DrawMenu();
                    }
                }

                if (korosan.life <= 0)
                {
                    DxLibDLL.DX.DrawBox(380, 180, 900, 280, DxLibDLL.DX.GetColor(0, 0, 0), TRUE);
                    DxLibDLL.DX.DrawGraph(450, 205, gameover_graph, TRUE);
                }

                DrawChangeScreen(false);

                if ((is_run_enable && !is_pause && menu_scroll_frame <= 0) || is_title)
                {
                    korosan.NextGraph();
                    foreach (Chara koronesuki in koronesuki_both_list_wk)
                    {
                        koronesuki.NextGraph();
                    }
                    if (guest != null)
                    {
                        guest.NextGraph();
                    }
                    if (guest2 != null)
                    {
                        guest2.NextGraph();
                    }

                    if (shiji_frame > 0)
                    {
                        shiji_frame--;
                    }
                    else
                    {
                        id_shiji = 0;
                    }
                }
                else if (is_guruguru2 && guest != null)
                {
                    guest.NextGraph();
                }

                screenflip_time = stopwatch.Elapsed.TotalMilliseconds;
                DxLibDLL.DX.ScreenFlip();
                screenflip_time = stopwatch.Elapsed.TotalMilliseconds - screenflip_time;

                stopwatch.Stop();

                wait_time = stopwatch.Elapsed.TotalMilliseconds;
                if (wait_time < 16.0)
                {
                    wait_time = Math.Floor(16.0 - wait_time);
                    DxLibDLL.DX.WaitTimer((int)wait_time);
                }
            }
        }

        /// <summary>
        /// 今いるステージを新しく初期化し、直接
        /// </summary>
        void LoadMap()
        {
            float save_life;
            float save_life_max;

            bool is_save = false;

            // タイトルなら、
            if (is_title)
            {
                if (is_continue)
                {
                    LoadData(out save_life, out save_life_max);

                    is_title = false;
                    id_menu = 0;
                }
                else
                {
                    next_map_filepath = null;
                    save_life = 50.0f;
                    save_life_max = 50.0f;
                    yubi_counter = 0.0f;
                    help_counter = 0.0f;
                    gameover_counter = 0;
                    play_frame_counter = 0;
                }

                if (File.Exists(Environment.CurrentDirectory + @"/savedata/save.dat") == true)
                {
                    id_menu = 1;
                }
                else
                {
                    id_menu = 0;
                }

            }
            else
            {
                is_save = true;

                SaveData();

                save_life = korosan.life;
                save_life_max = korosan.life_max;

                id_menu = 0;
            }

            life_counter_pre = 0;
            life_counter_boss_pre = 0;
            yubi_counter_pre = 0;

            help_counter_pre = help_counter;

            id_event = 0;
            id_shiji = 0;

            is_cleared = false;

            is_run_enable = true;
            is_run_event_enable = true;

            is_kedama = false;

            is_guruguru = false;
            is_keybord = false;
            is_ojigi = false;
            is_gakki = false;
            is_guruguru2 = false;
            is_guruguru_shot = false;

            korosan = null;
            guest = null;
            guest2 = null;
            boss = null;
            boss_reserve = null;
            koronesuki_list.Clear();
            koronesuki_dark_list.Clear();
            obj_list.Clear();
            block_list.Clear();
            zblock_list.Clear();

            // 各リストを初期化
            attack_list.Clear();
            enemy_attack_list.Clear();
            item_list.Clear();
            effect_list.Clear();
            icon_list.Clear();
            event_list.Clear();

            string[][][] tsv_array = new string[1][][];
            if (next_map_filepath == null)
            {
                current_map_filename = Definition.GameDataDir + start_mapfilename;
            }
            else
            {
                current_map_filename = next_map_filepath;
            }
            tsv_array[0] = LoadTSV(current_map_filename);


            for (int i = 0; i < tsv_array[0].GetLength(0); i++)
            {
                if (tsv_array[0][i][0][0] == '#')
                {
                    continue;
                }

                string[] tsv = tsv_array[0][i];

                VECTOR pos;
                VECTOR size;

                string[] tsv2;

                switch (tsv[0])
                {
                    case "next":
                        next_map_line = float.Parse(tsv[1]);
                        next_map_filepath = Definition.GameDataDir + @"map/" + tsv[2];

                        break;
                    case "color":
                        tsv2 = tsv[1].Split(',');
                        background_color = DxLibDLL.DX.GetColor(int.Parse(tsv2[0]), int.Parse(tsv2[1]), int.Parse(tsv2[2]));
                        break;
                    case "camera_move_y":
                        is_camera_move_y = bool.Parse(tsv[1]);
                        break;

                    case "event":
                        tsv2 = tsv[1].Split(',');
                        pos = VGet(float.Parse(tsv2[0]), float.Parse(tsv2[1]), float.Parse(tsv2[2]));
                        tsv2 = tsv[2].Split(',');
                        size = VGet(float.Parse(tsv2[0]), float.Parse(tsv2[1]), float.Parse(tsv2[2]));
                        event_list.Add(new EventProcess(pos, size, int.Parse(tsv[3])));

                        break;

                    default:
                        pos = VGet(float.Parse(tsv[1].Split(',')[0]), float.Parse(tsv[1].Split(',')[1]), float.Parse(tsv[1].Split(',')[2]));

                        if (tsv.Length > 2 && tsv[0] != "item")
                        {
                            tsv2 = tsv[2].Split(',');
                            if (tsv2.Length > 1)
                            {
                                size = VGet(float.Parse(tsv2[0]), float.Parse(tsv2[1]), float.Parse(tsv2[2]));
                            }
                            else if (tsv2.Length == 1)
                            {
                                size = VGet(float.Parse(tsv2[0]), 0.0f, 0.0f);
                            }
                            else
                            {
                                size = VGet(1.0f, 0.0f, 0.0f);
                            }
                        }
                        else
                        {
                            size = VGet(1.0f, 0.0f, 0.0f);
                        }

                        int id;
                        switch (tsv[0])
                        {
                            case "korosan":
                                {
                                    size = korosan_graph_info_array[0].size;
                                    korosan = new Chara(pos, size, korosan_graph_info_array[0], false);
                                    korosan.id_chara = Definition.IdChara.korosan;
                                }
                                break;
                            case "hosokoro":
                                {
                                    size = korosan_graph_info_array[0].size;
                                    korosan = new Chara(pos, size, korosan_graph_info_array[17], false);
                                    korosan.id_chara = Definition.IdChara.hosokoro;
                                }
                                break;
                            case "kedama":
                                {
                                    is_kedama = true;

                                    size = VScale(kedama_graph_info_array[0].size, 6.0f);
                                    korosan = new Chara(pos, size, kedama_graph_info_array[0], false);
                                    korosan.id_chara = Definition.IdChara.kedama;

                                    korosan.jump_counter_max = 1.0f;
                                    korosan.is_right = true;
                                    korosan.is_fixed_direction = true;
                                }
                                break;
                            case "boss":
                                {
                                    id = 0;
                                    Definition.IdChara id_chara;
                                    id_chara = (tsv[3] == "korosan") ? Definition.IdChara.korosan_dark : Definition.IdChara.gorou;
                                    GraphInfo[] graph_info_array;

                                    if (id_chara == Definition.IdChara.korosan_dark)
                                    {
                                        graph_info_array = korosan_dark_graph_info_array;
                                        size = VScale(graph_info_array[id].size, size.x);
                                    }
                                    else
                                    {
                                        graph_info_array = gorou_graph_info_array;
                                        size = VScale(graph_info_array[0].size, 6.0f);
                                    }

                                    Chara boss_wk = new Chara(pos, size, graph_info_array[id], false);

                                    boss_wk.id_chara = id_chara;

                                    boss_wk.id_pattern_action = int.Parse(tsv[4]);

                                    boss_wk.is_fixed_direction = (id_chara == Definition.IdChara.gorou) ? true : false;

                                    if (tsv.Length > 5)
                                    {
                                        tsv2 = tsv[5].Split(',');
                                        foreach (var tsv3 in tsv2)
                                        {
                                            string[] wk = tsv3.Split('|');

                                            if (wk.Length > 1)
                                            {
                                                for (int j = 0; j < int.Parse(wk[1]); j++)
                                                {
                                                    boss_wk.item_list.Add(LoadItem(Definition.IdItemLabel[wk[0]], pos));
                                                }
                                            }
                                        }
                                    }
                                    boss_reserve = boss_wk;
                                    boss_reserve.is_boss = true;
                                    boss_reserve.is_right = true;
                                    boss_reserve.FlipGraph(false);
                                    boss_reserve.life_max = 100.0f;
                                    boss_reserve.life = boss_reserve.life_max;
                                }
                                break;
                            case "koronesuki_dark":
                                {
                                    id = (int)Definition.IdKoronesukiLabel[tsv[3]];

                                    size = VScale(koronesuki_dark_graph_info_array[id].size, size.x);
                                    Chara koronesuki_wk = new Chara(pos, size, koronesuki_dark_graph_info_array[id], false);
                                    string[] tsv_0 = tsv[4].Split('|');
                                    koronesuki_wk.life_max = int.Parse(tsv_0[0]);

                                    koronesuki_wk.id_pattern_action = int.Parse(tsv_0[1]);

                                    if (tsv.Length > 5)
                                    {
                                        tsv2 = tsv[5].Split(',');
                                        foreach (var tsv3 in tsv2)
                                        {
                                            string[] wk = tsv3.Split('|');

                                            for (int j = 0; j < int.Parse(wk[1]); j++)
                                            {
                                                koronesuki_wk.item_list.Add(LoadItem(Definition.IdItemLabel[wk[0]], pos));
                                            }
                                        }
                                    }

                                    koronesuki_wk.id_chara = Definition.IdChara.koronesuki_dark;

                                    AddKoronesukiDark(koronesuki_wk);
                                }
                                break;
                            case "koronesuki":
                                {
                                    id = (int)Definition.IdKoronesukiLabel[tsv[3]];
                                    size = VScale(koronesuki_graph_info_array[id].size, size.x);
                                    Chara koronesuki_wk = new Chara(pos, size, koronesuki_graph_info_array[id], false);
                                    koronesuki_wk.id_pattern_action = int.Parse(tsv[4]);
                                    koronesuki_wk.id_chara = Definition.IdChara.koronesuki;
                                    koronesuki_list.Add(koronesuki_wk);
                                }
                                break;
                            case "obj":
                                {
                                    id = (int)Definition.IdMapGraphLabel[tsv[3]];

                                    size = VScale(map_graph_info_array[id].size, size.x / map_graph_info_array[id].size.x);
                                    obj_list.Add(new Polygon(pos, size, map_graph_info_array[id], false, Definition.IdSurface.front, Definition.IdSlope.flat, false));
                                }
                                break;
                            case "item":
                                id = (int)Definition.IdItemLabel[tsv[2]];
                                item_list.Add(LoadItem((Definition.IdItem)id, pos));
                                break;
                            case "zblock":
                            case "block":
                                {
                                    tsv2 = tsv[3].Split(',');

                                    List<GraphInfo> graph_handle_list = new List<GraphInfo>();
                                    bool[] is_allow_direction = new bool[6];

                                    for (int j = 0; j < tsv2.Length; j++)
                                    {
                                        string[] attribute = tsv2[j].Split('|');
                                        //attribute[0] : 何番目の面か
                                        //attribute[1] : 画像シートにおける画像番号
                                        is_allow_direction[(int)Definition.IdSurfaceLabel[attribute[0]]] = true;
                                        graph_handle_list.Add(map_graph_info_array[(int)Definition.IdMapGraphLabel[attribute[1]]]);
                                    }

                                    Definition.IdSlope id_slope;
                                    switch (tsv[4])
                                    {
                                        case "flat":
                                            id_slope = Definition.IdSlope.flat;
                                            break;
                                        case "up":
                                            id_slope = Definition.IdSlope.up;
                                            break;
                                        case "down":
                                            id_slope = Definition.IdSlope.down;
                                            break;
                                        default:
                                            id_slope = Definition.IdSlope.flat;
                                            break;
                                    }

                                    if (tsv[0] == "block")
                                    {
                                        if (tsv[5] != "0")
                                        {
                                            pos = VAdd(block_list[block_list.Count - int.Parse(tsv[5])].pos, pos);
                                        }
                                        Block block_wk = new Block(pos, size, is_allow_direction, id_slope, graph_handle_list.ToArray());

                                        block_wk.id_move_pattern = int.Parse(tsv[6]);
                                        switch (block_wk.id_move_pattern)
                                        {
                                            case 1:
                                                block_wk.auto_speed.y = 0.01f;
                                                break;
                                            case 2:
                                                block_wk.auto_speed.x = 0.01f;
                                                break;
                                            default:
                                                break;
                                        }

                                        block_list.Add(block_wk);
                                    }
                                    else
                                    {

                                        if (tsv[5] != "0")
                                        {
                                            pos = VAdd(zblock_list[zblock_list.Count - int.Parse(tsv[5])].pos, pos);
                                        }
                                        zblock_list.Add(new Block(pos, size, is_allow_direction, id_slope, graph_handle_list.ToArray()));
                                    }

                                }
                                break;
                        }
                        break;
                }
            }

            if (is_continue)
            {
                korosan.pos = pos_stage_start;
            }
            else
            {
                pos_stage_start = korosan.pos;
            }

            korosan.life_max = save_life_max;
            korosan.life = save_life;

            if (is_save)
            {
                SaveData();
            }

            korosan.is_right = true;
            korosan.is_enemy = false;
            korosan.is_ground = true;

            is_allow_jumpjump = _is_allow_jumpjump;
            is_allow_guard = _is_allow_guard;
            is_allow_big = _is_allow_big;

            is_allow_move_line = false;
            allow_move_line_0 = 0.0f;
            allow_move_line_1 = 0.0f;

            for (int i = 0; i < is_key_input_array.Length; i++)
            {
                is_key_input_array[i] = false;
                is_key_input_pre_array[i] = false;
                is_menu_key_input_array[i] = false;
                is_menu_key_input_pre_array[i] = false;
            }

            camera_target_add = VGet(0, 0, 0);
            SetCameraTargetFixed(VGet(0, 0, 0), false);
            SetCamera(1.0f, true);

            is_continue = false;

            if (current_map_filename.Contains("000") == true)
            {
                is_allow_jumpjump = false;
                is_allow_guard = false;

                PlaySound(Definition.IdSound.op);

            }
            else if (current_map_filename.Contains("001") == true)
            {
                is_allow_jumpjump = false;
                is_allow_guard = false;

                PlaySound(Definition.IdSound.action);
                SetChat(Definition.IdChat.ouen);


            }
            else if (current_map_filename.Contains("002") == true)
            {
                is_allow_jumpjump = true;
                is_allow_guard = false;

                PlaySound(Definition.IdSound.action);
                SetChat(Definition.IdChat.ouen);
            }
            else if (current_map_filename.Contains("003") == true)
            {
                is_allow_jumpjump = true;
                is_allow_guard = true;

                PlaySound(Definition.IdSound.action);
                SetChat(Definition.IdChat.ouen);
            }
            else if (current_map_filename.Contains("004") == true)
            {
                is_allow_jumpjump = true;
                is_allow_guard = true;

                PlaySound(Definition.IdSound.none);
                SetChat(Definition.IdChat.ouen);
            }

            is_allow_big = false;
        }

        string[][] LoadTSV(string filepath)
        {
            List<string[]> read_list = new List<string[]>();
            // 汎用一時読み込みのための変数
            StringBuilder strbuilder = new StringBuilder(256);

            int tsvhdl = DxLibDLL.DX.FileRead_open(filepath);
            while (DxLibDLL.DX.FileRead_eof(tsvhdl) == FALSE)
            {
                DxLibDLL.DX.FileRead_gets(strbuilder, strbuilder.Capacity, tsvhdl);
                string[] str = strbuilder.ToString().Split('\t');

                if (str[0][0] != '#')
                {
                    read_list.Add(str);
                }
            }
            DxLibDLL.DX.FileRead_close(tsvhdl);

            return read_list.ToArray();
        }

        void LoadGraphInfo(string[][] tsv_array, string def_filepath, string def_filetype, int id_graphinfo_array)
        {
            List<GraphInfo> graph_info_list = new List<GraphInfo>();

            if (def_filetype == "c")
            {
                int i = 0;
                foreach (var wk in tsv_array)
                {
                    if (wk[0][0] == '_')
                    {
                        graph_info_list.Add(null);
                    }
                    else
                    {
                        GraphInfo graph_info_wk;

                        graph_info_wk =
                        new GraphInfo(i, Definition.GameDataDir + @"" + wk[0], wk[1], float.Parse(wk[2]), float.Parse(wk[3]), float.Parse(wk[4]), float.Parse(wk[5]),
                        int.Parse(wk[6]), 20, int.Parse(wk[7]), /*x:固定か*/
                        (
                        id_graphinfo_array == (int)Definition.IdGraphInfoArray.korosan ||
                        id_graphinfo_array == (int)Definition.IdGraphInfoArray.korosan_dark ||
                        id_graphinfo_array == (int)Definition.IdGraphInfoArray.kedama ||
                        id_graphinfo_array == (int)Definition.IdGraphInfoArray.hosoinu
                        ) ? true : false,
                        1);

                        if (wk.GetLength(0) >= 9)
                        {
                            string[] wk2 = wk[8].Split(',');
                            graph_info_wk.AddDetectAttack(float.Parse(wk2[0]), float.Parse(wk2[1]), float.Parse(wk2[2]), float.Parse(wk2[3]));
                        }
                        graph_info_list.Add(graph_info_wk);
                    }

                    i++;

                    current_load += 20;
                }
            }
            else
            {
                foreach (string[] wk in tsv_array)
                {
                    int set_count;

                    if (wk.GetLength(0) <= 3)
                    {
                        set_count = 1;
                    }
                    else
                    {
                        set_count = int.Parse(wk[3]);
                    }
                    GraphInfo graph_info_wk;

                    graph_info_wk = new GraphInfo(0, Definition.GameDataDir + @"" + wk[0], wk[1], 0.0f, 0.0f, 0.0f, 0.0f, 0, 1, 0,
                    bool.Parse(wk[2]), set_count);

                    graph_info_list.Add(graph_info_wk);

                    current_load += 1;
                }
            }

            switch ((Definition.IdGraphInfoArray)id_graphinfo_array)
            {
                case Definition.IdGraphInfoArray.korosan:
                    korosan_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.korosan_dark:
                    korosan_dark_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.koronesuki:
                    koronesuki_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.koronesuki_dark:
                    koronesuki_dark_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.map:
                    map_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.effect:
                    effect_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.ui:
                    ui_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.item:
                    item_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.kedama:
                    kedama_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.gorou:
                    gorou_graph_info_array = graph_info_list.ToArray();
                    break;
                case Definition.IdGraphInfoArray.hosoinu:
                    hosoinu_graph_info_array = graph_info_list.ToArray();
                    break;
            }
        }

        void RunLoadScreen()
        {
            float currect_load = current_load_pre;
            float sokudo = current_load - current_load_pre;
            int loop_count;
            if (((sokudo) / total_load) < 0.1f)
            {
                loop_count = 2;
            }
            else
            {
                loop_count = 5;
            }
            sokudo /= loop_count;

            while (currect_load < current_load)
            {
                currect_load += sokudo;

                float x1 = 320, y1 = 340, x2 = 960, y2 = 380, ban;
                ban = (x2 - x1 - 2) * (currect_load / total_load);
                DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);
                DxLibDLL.DX.ClearDrawScreen();
                DxLibDLL.DX.DrawBox(0, 0, CentX * 2, CentY * 2, GetColor(0, 0, 0), TRUE);
                DxLibDLL.DX.DrawBoxAA(x1, y1, x2, y2, GetColor(120, 230, 200), FALSE);
                DxLibDLL.DX.DrawBoxAA(x1 + 2, y1 + 2, x1 + ban, y2 - 2, GetColor(120, 230, 200), TRUE);

                DxLibDLL.DX.DrawExtendGraph(20, 20, 340, 100, load_graph_array[(int)Definition.IdLoadScreenGraph.moji], TRUE);

                if (is_load_master_pattern)
                {
                    DxLibDLL.DX.DrawGraph(1000, 360, load_graph_array[(int)Definition.IdLoadScreenGraph.master_1], TRUE);
                }
                else
                {
                    DxLibDLL.DX.DrawGraph(1000, 360, load_graph_array[(int)Definition.IdLoadScreenGraph.master_0], TRUE);
                }

                DxLibDLL.DX.ScreenFlip();
            }
            is_load_master_pattern = !is_load_master_pattern;

            current_load_pre = current_load;

        }

        bool is_allow_jumpjump
        {
            set
            {
                _is_allow_jumpjump = value;

                RunSignalScreen(true);

                if (value)
                {
                    korosan.jump_counter_max = 2.0f;
                }
                else
                {
                    korosan.jump_counter_max = 1.0f;
                }
            }
            get
            {
                return _is_allow_jumpjump;
            }

        }

        bool is_allow_guard
        {
            set
            {
                _is_allow_guard = value;

                RunSignalScreen(true);
            }
            get
            {
                return _is_allow_guard
;
            }

        }

        bool is_allow_big
        {
            set
            {
                _is_allow_big = value;

                RunSignalScreen(true);
            }
            get
            {
                return _is_allow_big
;
            }

        }

        private bool is_guruguru_shot
        {
            set
            {
                if (guest != null)
                {
                    if (value)
                    {
                        guest.alpha_rate = 0.0f;
                    }
                    else
                    {
                        guest.alpha_rate = 1.0f;
                    }

                }
                _is_guruguru_shot = value;
            }
            get
            {
                return _is_guruguru_shot;
            }
        }

        private int id_shiji
        {
            set
            {
                _id_shiji = value;
                shiji_frame = shiji_frame_max;
            }

            get
            {
                return _id_shiji;
            }
        }

        private float change_screen_frame_rate
        {
            get
            {
                return change_screen_frame / change_screen_frame_max;
            }
        }

        bool is_refresh_signal
        {
            get
            {
                return life_counter != life_counter_pre || yubi_counter != yubi_counter_pre;
            }
        }

        bool is_refresh_signal_boss
        {
            get
            {
                if (!is_boss_signal)
                {
                    return false;
                }

                if (boss == null)
                {
                    return false;
                }

                return life_counter_boss != life_counter_boss_pre;
            }
        }

        float life_counter
        {
            set
            {
                korosan.life = value;
                if (korosan.life > korosan.life_max)
                {
                    korosan.life = korosan.life_max;
                }
            }
            get
            {
                return korosan.life;
            }
        }

        float life_counter_boss
        {
            set
            {
                if (boss != null)
                {
                    boss.life = value;

                    if (boss.life > boss.life_max)
                    {
                        boss.life = boss.life_max;
                    }
                }
            }
            get
            {
                if (boss == null)
                {
                    return 0;
                }
                else
                {
                    return boss.life;
                }
            }
        }

        float life_counter_max
        {
            set
            {
                korosan.life_max = value;
            }
            get
            {
                return korosan.life_max;
            }
        }

        float life_counter_boss_max
        {
            set
            {
                if (boss != null)
                {
                    boss.life_max = value;
                }
            }
            get
            {
                if (boss == null)
                {
                    return 1;
                }
                else
                {
                    return boss.life_max;
                }
            }
        }

        float life_rate
        {
            get
            {
                return korosan.life / korosan.life_max;
            }
        }

        float yubi_counter
        {
            set
            {
                _yubi_counter = value;
                if (_yubi_counter < 0)
                {
                    _yubi_counter = 0;
                }
            }
            get
            {
                return _yubi_counter;
            }
        }

        void Screenshot()
        {
            DxLibDLL.DX.GetDrawScreenGraph(0, 0, CentX * 2, CentY * 2, screenshot);
        }


        void SaveData()
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(Environment.CurrentDirectory + @"/savedata/save.dat", FileMode.OpenOrCreate));

            bw.Write(is_cleared_flag || is_cleared);

            if (current_map_filename.Contains("000") == true)
            {
                bw.Write(0);
            }
            else if (current_map_filename.Contains("001") == true)
            {
                bw.Write(1);
            }
            else if (current_map_filename.Contains("002") == true)
            {
                bw.Write(2);
            }
            else if (current_map_filename.Contains("003") == true)
            {
                bw.Write(3);
            }
            else if (current_map_filename.Contains("004") == true)
            {
                bw.Write(4);

            }
            else
            {
                bw.Write(0);
            }

            bw.Write((float)pos_stage_start.x);
            bw.Write((float)pos_stage_start.y);
            bw.Write((float)pos_stage_start.z);
            bw.Write((float)help_counter);
            bw.Write(gameover_counter);
            bw.Write(play_frame_counter);
            bw.Write((float)life_counter);
            bw.Write((float)life_counter_max);
            bw.Write((float)yubi_counter);

            bw.Close();
        }

        void LoadData(out float life, out float life_max)
        {
            BinaryReader br = new BinaryReader(new FileStream(Environment.CurrentDirectory + @"/savedata/save.dat", FileMode.Open));

            is_cleared_flag = br.ReadBoolean();

            next_map_filepath = Definition.GameDataDir + @"map/map_00" + br.ReadInt32().ToString() + ".txt";

            pos_stage_start.x = br.ReadSingle();
            pos_stage_start.y = br.ReadSingle();
            pos_stage_start.z = br.ReadSingle();
            help_counter = br.ReadSingle();
            gameover_counter = br.ReadInt32();
            play_frame_counter = br.ReadInt64();
            life = br.ReadSingle();
            life_max = br.ReadSingle();
            yubi_counter = br.ReadSingle();

            br.Close();
        }

        bool IsExitWindow()
        {
            if (MessageBox.Show(Definition.ExitMessage, Definition.GameTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                PlaySound(Definition.IdSound.none);
                return true;
            }
            else
            {
                return false;
            }
        }

        void Shock(float power_rate, int msec)
        {
            if (DxLibDLL.DX.GetJoypadNum() > 0)
            {
                DxLibDLL.DX.StartJoypadVibration(DX_INPUT_PAD1, (int)(1000 * power_rate), msec);
            }
        }


        float GetRandRange(int min, int max)
        {
            int sa = Math.Abs(max - min);
            float val = (GetRand(100) / 100.0f) * sa + min;

            return (int)val;
        }

        float GetRandRange(float min, float max)
        {
            float sa = Math.Abs(max - min);

            return (GetRand(100) / 100.0f) * sa + min; ;
        }
        void AddKoronesukiDark(Chara target)
        {
            koronesuki_dark_list.Add(target);
        }

        void RemoveKoronesukiDark(Chara target, Definition.IdChara id_chara)
        {
            koronesuki_dark_list.Remove(target);
            if (id_chara == Definition.IdChara.koronesuki_dark)
            {
                help_counter++;
            }
        }

        void AddBreakCharaEffect(Chara target)
        {

            for (int i = 0; i < 4; i++)
            {
                Chara wk = new Chara(target.pos, target.size_half, target.graph_info, false);

                wk.auto_exist_frame_max = 1.5f * 60;
                wk.rotate = GetRandRange(0, (float)Math.PI * 2);
                wk.auto_speed.x = GetRandRange(-0.02f, 0.02f);
                wk.jump_speed *= GetRandRange(0.5f, 0.8f);
                wk.is_reset_rotate = false;

                switch (i)
                {
                    case 0:
                        wk.SetUV(0, 0, 0.5f, 0.5f);
                        break;
                    case 1:
                        wk.SetUV(0.5f, 0, 1, 0.5f);
                        break;
                    case 2:
                        wk.SetUV(0, 0.5f, 0.5f, 1.0f);
                        break;
                    case 3:
                        wk.SetUV(0.5f, 0.5f, 1, 1);
                        break;
                }

                effect_list.Add(wk);
            }
        }

        void AddEffectKemuri(Chara enemy)
        {
            //煙を追加
            for (int i = 0; i < 10; i++)
            {
                float size_wk = GetRandRange(0.45f, 1);

                Chara wk = new Chara(
                    pos: VAdd(enemy.pos, VGet(GetRandRange(-0.35f, 0.35f), GetRandRange(-0.25f, 0.25f), 0)),
                    size: VGet(size_wk, size_wk, 0),
                    graph_info: effect_graph_info_array[(int)Definition.IdEffectMapGraph.kemuri],
                    false
                    );

                wk.is_gravity = false;
                wk.auto_exist_frame_max = GetRandRange(60, 90);
                wk.auto_speed = VGet(GetRandRange(-0.0075f, 0.0075f), GetRandRange(0.005f, 0.015f), 0);
                effect_list.Add(wk);
            }
        }

        /// <summary>
        /// 画面を切り替えるときに使う。
        /// </summary>
        void DrawChangeScreen(bool is_change_start)
        {
            if (is_change_start)
            {
                Screenshot();
                change_screen_frame = change_screen_frame_max;
            }
            else
            {
                DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);
                if (change_screen_frame > 0)
                {
                    float rate = 1 - change_screen_frame_rate;
                    float sa = 200;
                    float max = CentX * 2 + sa * 2;
                    float x2 = CentX * 2 - max * rate * 2;
                    float x4 = CentX * 2 + max - max * rate * 2;
                    float x3 = x2 + sa;

                    if (x3 > CentX * 2)
                    {
                        x3 = CentX * 2;
                    }

                    DxLibDLL.DX.DrawRectGraphF(0, 0, 0, 0, (int)x3, CentY * 2, screenshot, FALSE);

                    DxLibDLL.DX.DrawBoxAA(x2 + sa, 0, x4 - sa, CentY * 2, DxLibDLL.DX.GetColor(0, 0, 0), TRUE);

                    DxLibDLL.DX.DrawTurnGraphF(x2 + 1, 0, idou_graph, TRUE);
                    DxLibDLL.DX.DrawGraphF(x4 - 1 - sa, 0, idou_graph, TRUE);

                    change_screen_frame--;
                }
            }
        }

        /// <summary>
        /// 画面上部のシグナルを描画
        /// </summary>
        void RunSignalScreen(bool is_korosan)
        {
            bool is_allow_jumpjump;
            bool is_allow_guard;
            bool is_allow_big;
            float life_counter;

            if (is_korosan)
            {
                life_counter_pre += Math.Sign(this.life_counter - life_counter_pre);
                yubi_counter_pre += Math.Sign(this.yubi_counter - yubi_counter_pre);

                DxLibDLL.DX.SetDrawScreen(signal_screen);
                DxLibDLL.DX.ClearDrawScreen();
                DxLibDLL.DX.DrawGraph(0, 0, ui_graph_info_array[(int)Definition.IdUIGraph.life_frame].graph_array[0], TRUE);


                is_allow_jumpjump = this._is_allow_jumpjump;
                is_allow_guard = this._is_allow_guard;
                is_allow_big = this._is_allow_big;
                life_counter = this.life_counter_pre / life_counter_max;
            }
            else
            {
                if (boss == null)
                {
                    return;
                }
                life_counter_boss_pre += Math.Sign(this.life_counter_boss - life_counter_boss_pre);

                DxLibDLL.DX.SetDrawScreen(signal_boss_screen);
                DxLibDLL.DX.ClearDrawScreen();
                DxLibDLL.DX.DrawGraph(0, 0, ui_graph_info_array[(int)Definition.IdUIGraph.life_frame_boss].graph_array[0], TRUE);

                is_allow_jumpjump = !this._is_allow_jumpjump;
                is_allow_guard = !this._is_allow_guard;
                is_allow_big = !this._is_allow_big;
                life_counter = this.life_counter_boss_pre / life_counter_boss_max;
            }

            if (is_allow_jumpjump)
            {
                DxLibDLL.DX.DrawExtendGraph(65, 5, 95, 35, item_graph_info_array[(int)Definition.IdItem.banana].graph_array[0], TRUE);
            }
            if (is_allow_guard)
            {
                DxLibDLL.DX.DrawExtendGraph(115, 5, 145, 35, item_graph_info_array[(int)Definition.IdItem.tree].graph_array[0], TRUE);
            }

            if (is_allow_big)
            {
                DxLibDLL.DX.DrawExtendGraph(165, 0, 195, 40, item_graph_info_array[(int)Definition.IdItem.gakki].graph_array[0], TRUE);
            }

            int gauge_min = 86;
            int gauge_mid = 129;
            int gauge_max = 172;

            int gauge_wid = (int)(gauge_mid * (1 - life_counter));
            int add_wid = gauge_wid + 43;

            if (add_wid > gauge_max)
            {
                add_wid = gauge_max;
            }

            if (add_wid <= gauge_min)
            {
                DxLibDLL.DX.DrawRectGraph(51, 63, 6, 0, gauge_wid, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(45 + gauge_wid + 6, 63, gauge_wid + 6, 0, 43 - gauge_wid, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_add].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(105 + add_wid - 43 + 6, 63, add_wid - 43 + 6, 0, gauge_min - add_wid, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(111, 63, 6, 0, add_wid - 43, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_jumpjump].graph_array[0], TRUE);
                DxLibDLL.DX.DrawGraph(165, 63, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
            }
            else if (add_wid <= gauge_mid)
            {
                DxLibDLL.DX.DrawGraph(45, 63, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(111, 63, 6, 0, gauge_wid - 43, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(105 + gauge_wid - 43 + 6, 63, gauge_wid - 43 + 6, 0, gauge_min - gauge_wid, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_jumpjump].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(165 + add_wid - gauge_min + 6, 63, add_wid - gauge_min + 6, 0, gauge_mid - add_wid, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(171, 63, 6, 0, add_wid - gauge_min, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_guard].graph_array[0], TRUE);
            }
            else
            {
                DxLibDLL.DX.DrawGraph(45, 63, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawGraph(105, 63, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(171, 63, 6, 0, gauge_wid - gauge_min, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_base].graph_array[0], TRUE);
                DxLibDLL.DX.DrawRectGraph(165 + gauge_wid - gauge_min + 6, 63, gauge_wid - gauge_min + 6, 0, gauge_mid - gauge_wid, 51, ui_graph_info_array[(int)Definition.IdUIGraph.life_guard].graph_array[0], TRUE);
            }

            if (is_korosan)
            {
                DrawGraph(0, 150, ui_graph_info_array[(int)Definition.IdUIGraph.life_num_frame].graph_array[0], TRUE);

                if (yubi_counter_pre > 0)
                {
                    DrawGraph(57, 197, ui_graph_info_array[(int)Definition.IdUIGraph.life_num_yubi].graph_array[0], TRUE);

                    int ketayubi = (int)yubi_counter_pre / 100;
                    int keta10 = (int)yubi_counter_pre % 100 / 10;
                    int keta1 = (int)yubi_counter_pre % 10;

                    DxLibDLL.DX.DrawGraph(44, 267, ui_graph_info_array[(int)Definition.IdUIGraph.life_num1_0].graph_array[ketayubi], TRUE);
                    DxLibDLL.DX.DrawGraph(59, 267, ui_graph_info_array[(int)Definition.IdUIGraph.life_num1_0].graph_array[keta10], TRUE);
                    DxLibDLL.DX.DrawGraph(74, 267, ui_graph_info_array[(int)Definition.IdUIGraph.life_num1_0].graph_array[keta1], TRUE);
                }
                else
                {
                    DrawGraph(57, 197, ui_graph_info_array[(int)Definition.IdUIGraph.life_num_yubi_no].graph_array[0], TRUE);
                    DxLibDLL.DX.DrawGraph(59, 267, ui_graph_info_array[(int)Definition.IdUIGraph.life_num1_0].graph_array[10], TRUE);
                }
            }

            DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);
        }

        void DrawMenu()
        {
            float add;

            DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);

            if (is_title)
            {
                if (menu_scroll_frame > 1.0f)
                {
                    add = menu_scroll_frame / menu_scroll_frame_max;
                }
                else
                {
                    add = 1.0f;
                }
            }
            else
            {
                // ポーズもしくはへらすのやったばあいメニュー全体の透明度の上昇
                if (is_pause)
                {
                    if (menu_scroll_frame <= 0)
                    {
                        add = 1.0f;
                    }
                    else
                    {
                        add = menu_scroll_frame / menu_scroll_frame_max;
                    }
                }
                else
                {
                    add = 1.0f - (menu_scroll_frame / menu_scroll_frame_max);
                }

                DxLibDLL.DX.SetDrawBlendMode(DX_BLENDMODE_ALPHA, (int)(100 * add));
                DxLibDLL.DX.DrawBox(0, 0, CentX * 2, CentY * 2, DxLibDLL.DX.GetColor(0, 0, 0), TRUE);
                DxLibDLL.DX.SetDrawBlendMode(DX_BLENDMODE_ALPHA, 255);
            }



            float x1, y1;

            x1 = CentX * 2 - 400 * (add * add);
            y1 = 0;



            DxLibDLL.DX.DrawBoxAA(x1, y1, CentX * 2, CentY * 2, DxLibDLL.DX.GetColor(255, 170, 200), TRUE);

            //タイトル
            DxLibDLL.DX.DrawGraphF(x1 + 20, 100, title_graph, TRUE);

            //メニュー選択
            switch (id_menu)
            {
                case 0:
                    DxLibDLL.DX.DrawBoxAA(x1 + 60, 375, x1 + 340, 445, DxLibDLL.DX.GetColor(255, 200, 230), TRUE);
                    break;
                case 1:
                    DxLibDLL.DX.DrawBoxAA(x1 + 60, 475, x1 + 340, 545, DxLibDLL.DX.GetColor(255, 200, 230), TRUE);
                    break;
                case 2:
                    DxLibDLL.DX.DrawBoxAA(x1 + 60, 575, x1 + 340, 645, DxLibDLL.DX.GetColor(255, 200, 230), TRUE);
                    break;
            }

            if (is_title)
            {
                DxLibDLL.DX.DrawGraphF(x1 + 70, 390, menu_graph_array[(int)Definition.IdMenuGraph.start], TRUE);
                DxLibDLL.DX.DrawGraphF(x1 + 70, 490, menu_graph_array[(int)Definition.IdMenuGraph.continue_0], TRUE);
            }
            else
            {
                DxLibDLL.DX.DrawGraphF(x1 + 70, 390, menu_graph_array[(int)Definition.IdMenuGraph.pause_0], TRUE);
                DxLibDLL.DX.DrawGraphF(x1 + 70, 490, menu_graph_array[(int)Definition.IdMenuGraph.pause_1], TRUE);
            }

            DxLibDLL.DX.DrawGraphF(x1 + 70, 590, menu_graph_array[(int)Definition.IdMenuGraph.exit], TRUE);
        }

        void DrawCleared()
        {
            if (gameover_counter > 0)
            {
                DrawGraph(921, 0, clear_graph_array[(int)Definition.IdClearGraph.clear], TRUE);
            }
            else
            {
                DrawGraph(530, 0, clear_graph_array[(int)Definition.IdClearGraph.clear_noerr], TRUE);
            }

            DxLibDLL.DX.DrawBox(790, 80, 1280, 230, DxLibDLL.DX.GetColor(0, 0, 0), TRUE);

            DxLibDLL.DX.DrawGraph(810, 85, clear_graph_array[(int)Definition.IdClearGraph.clear_help], TRUE);
            DxLibDLL.DX.DrawGraph(810, 135, clear_graph_array[(int)Definition.IdClearGraph.clear_gameover], TRUE);
            DxLibDLL.DX.DrawGraph(810, 185, clear_graph_array[(int)Definition.IdClearGraph.clear_time], TRUE);

            int keta1;
            int keta10;

            if (help_counter >= 100)
            {
                help_counter = 99;
            }
            keta10 = (int)help_counter / 10;
            keta1 = (int)help_counter % 10;
            if (keta10 > 0)
            {
                DxLibDLL.DX.DrawGraph(1200, 95, clear_num_graph_array[keta10], TRUE);
            }
            DxLibDLL.DX.DrawGraph(1230, 95, clear_num_graph_array[keta1], TRUE);

            if (gameover_counter > 99)
            {
                gameover_counter = 99;
            }
            keta10 = gameover_counter / 10;
            keta1 = gameover_counter % 10;
            if (keta10 > 0)
            {
                DxLibDLL.DX.DrawGraph(1200, 145, clear_num_graph_array[keta10], TRUE);
            }
            DxLibDLL.DX.DrawGraph(1230, 145, clear_num_graph_array[keta1], TRUE);

            int clear_time = (int)(play_frame_counter * 16 / 1000);

            int sa1 = clear_time / (60 * 60);
            int sa10 = clear_time % (60 * 60) / (60);
            int sa100 = clear_time % (60);

            if (sa1 > 0)
            {
                if (sa1 >= 100)
                {
                    sa1 = 99;
                }

                keta10 = sa1 / 10;
                keta1 = sa1 % 10;
                DxLibDLL.DX.DrawGraph(1020, 195, clear_num_graph_array[keta10], TRUE);
                DxLibDLL.DX.DrawGraph(1050, 195, clear_num_graph_array[keta1], TRUE);
                DxLibDLL.DX.DrawGraph(1080, 195, clear_num_graph_array[10], TRUE);
            }

            keta10 = sa10 / 10;
            keta1 = sa10 % 10;
            DxLibDLL.DX.DrawGraph(1110, 195, clear_num_graph_array[keta10], TRUE);
            DxLibDLL.DX.DrawGraph(1140, 195, clear_num_graph_array[keta1], TRUE);
            DxLibDLL.DX.DrawGraph(1170, 195, clear_num_graph_array[10], TRUE);

            keta10 = sa100 / 10;
            keta1 = sa100 % 10;
            DxLibDLL.DX.DrawGraph(1200, 195, clear_num_graph_array[keta10], TRUE);
            DxLibDLL.DX.DrawGraph(1230, 195, clear_num_graph_array[keta1], TRUE);
        }

        void RunChat()
        {
            chat_frame--;

            if (chat_frame <= 0)
            {
                chat_counter--;
                if (chat_counter <= 0)
                {
                    if (id_event == 1 && id_event_status <= 6)
                    {
                        SetChat(Definition.IdChat.start);
                    }
                    else if (is_cleared)
                    {
                        SetChat(Definition.IdChat.end);
                    }
                    else if (is_title)
                    {
                        SetChat(Definition.IdChat.start);
                    }
                    else
                    {
                        SetChat(Definition.IdChat.ouen);
                    }
                }

                id_chat_1 = GetRand(chat_graph_array[id_chat_0].Length - 1);

                chat_frame = chat_frame_max;
            }
        }

        void SetChat(Definition.IdChat id_chat_0)
        {
            if (this.id_chat_0 != (int)id_chat_0)
            {
                this.id_chat_0 = (int)id_chat_0;

                switch (id_chat_0)
                {
                    case Definition.IdChat.start:
                        chat_frame_max = 10.0f;
                        chat_counter = 0;
                        break;
                    case Definition.IdChat.end:
                        chat_frame_max = 10.0f;
                        chat_counter = 20f;
                        break;
                    case Definition.IdChat.boss:
                        chat_frame_max = 10.0f;
                        chat_counter = 20f;
                        break;
                    case Definition.IdChat.ouen:
                        chat_frame_max = 30.0f;
                        chat_counter = 0;
                        break;
                    case Definition.IdChat.attack:
                        chat_frame_max = 10.0f;
                        chat_counter = 20f;
                        break;
                    case Definition.IdChat.damage:
                        chat_frame_max = 10.0f;
                        chat_counter = 20f;
                        break;
                    case Definition.IdChat.gekiha:
                        chat_frame_max = 10.0f;
                        chat_counter = 40f;
                        break;
                    case Definition.IdChat.item_food:
                        chat_frame_max = 20.0f;
                        chat_counter = 10f;
                        break;
                    case Definition.IdChat.item_yubi:
                        chat_frame_max = 20.0f;
                        chat_counter = 10f;
                        break;
                    case Definition.IdChat.other:
                        chat_frame_max = 20.0f;
                        chat_counter = 10f;
                        break;
                }

                chat_frame = 0;

                RunChat();
            }
        }
        void PlaySound(Definition.IdSound id_sound)
        {
            if((int)id_sound < 5)
            {
                for(int i = 0; i < 5;i++)
                {
                    if(DxLibDLL.DX.CheckSoundMem(sound_array[i]) == TRUE)
                    {
                        DxLibDLL.DX.StopSoundMem(sound_array[i]);
                        break;
                    }
                }

                if ((int)id_sound < 4)
                {
                    DxLibDLL.DX.PlaySoundMem(sound_array[(int)id_sound], DX_PLAYTYPE_LOOP);
                }
            }
            else if((int)id_sound < 37)
            {
                DxLibDLL.DX.PlaySoundMem(sound_array[(int)id_sound], DX_PLAYTYPE_BACK);
            }
        }

        void SetCameraTargetFixed(VECTOR pos, bool is_fixed)
        {
            if (is_fixed)
            {
                is_camera_target_fixed = true;
                camera_target_fixed_pos = pos;
            }
            else
            {
                is_camera_target_fixed = false;
                camera_target_fixed_pos = korosan.pos;
            }

        }

        void SetCamera(float camera_rate, bool is_refresh)
        {
            VECTOR pos_temp = camera_pos;
            VECTOR target_temp = camera_target_pos;

            // カメラ移動の各パイらメータを宣言
            float y_rate;

            // ySpeedを減速
            if (camera_rate < 1.0f)
            {
                y_rate = camera_rate * 0.2f;
            }
            else
            {
                y_rate = camera_rate;
            }

            float camera_y_offset;

            if (is_camera_move_y)
            {
                camera_y_offset = 1.5f;
            }
            else
            {
                camera_y_offset = 2.0f - korosan.y % 3;
            }

            VECTOR target;
            if (is_camera_target_fixed)
            {
                target = camera_target_fixed_pos;
            }
            else
            {
                if (korosan.is_right)
                {
                    target = VAdd(korosan.pos, VGet(-0.25f, 0, 0));
                }
                else
                {
                    target = VAdd(korosan.pos, VGet(-0.65f, 0, 0));
                }
            }

            target = VAdd(target, camera_target_add);

            float z;
            if (is_kedama)
            {
                target.x += 6.0f;
                target.y += 5.0f;
                z = -15;
            }
            else
            {
                z = -5.0f;
            }

            VECTOR pos_wk = VAdd(target, VGet(3.0f, camera_y_offset, z));
            pos_wk = VSub(pos_wk, pos_temp);
            pos_wk.x *= camera_rate;
            pos_wk.y *= y_rate;
            pos_wk.z *= camera_rate;

            pos_temp = VAdd(pos_temp, pos_wk);

            pos_wk = VAdd(target, VGet(3.0f, camera_y_offset, -z));
            pos_wk = VSub(pos_wk, target_temp);
            pos_wk.x *= camera_rate;
            pos_wk.y *= y_rate;
            pos_wk.z *= camera_rate;

            target_temp = VAdd(target_temp, pos_wk);

            DxLibDLL.DX.SetCameraPositionAndTarget_UpVecY(pos_temp, target_temp);

            DxLibDLL.DX.SetCameraNearFar(1.0f, 500.0f);

            DxLibDLL.DX.SetUseZBuffer3D(TRUE);
            DxLibDLL.DX.SetWriteZBuffer3D(TRUE);


            if (is_refresh)
            {
                camera_pos = pos_temp;
                camera_target_pos = target_temp;
            }

            Polygon.camera_center_pos = ConvScreenPosToWorldPos(VGet(CentX, CentY, 0.80165f));
        }

        void RunEffect(ref List<Block> block_list)
        {
            DxLibDLL.DX.SetDrawScreen(DX_SCREEN_BACK);

            SetCamera(camera_rate, false);

            for (int i = 0; i < effect_list.Count; i++)
            {
                Chara effect = effect_list[i];

                effect.auto_exist_frame++;
                effect.pos = VAdd(effect.pos, effect.auto_speed);

                if (effect.is_camera_out || effect.auto_exist_frame >= effect.auto_exist_frame_max)
                {
                    effect_list.RemoveAt(i);
                    i--;
                }
                else
                {
                    if (effect.is_gravity)
                    {
                        effect.Air();
                        foreach (Block b in block_list)
                        {
                            b.Detect(effect);
                        }

                        if (effect.is_ground)
                        {
                            effect.Bound();
                        }
                    }

                    float alpha = (1.0f - (effect.auto_exist_frame / effect.auto_exist_frame_max));

                    effect.alpha_rate = alpha;
                }
            }


            foreach (Polygon particle in ball_list)
            {
                particle.pos = VAdd(particle.pos, particle.auto_speed);
                particle.auto_exist_frame++;
                //タマコロの寿命が近づいたら
                if (particle.is_camera_out || particle.auto_exist_frame >= particle.auto_exist_frame_max)
                {
                    //タマコロの生成場所設定：画面上にランダム、カメラの少し後ろ
                    VECTOR wk = VGet(GetRand(CentX * 2), GetRand(CentY * 2), 0.80165f);
                    //カメラの視点をワールド座標でみる
                    wk = ConvScreenPosToWorldPos(wk);
                    wk.z += (GetRand(3000) - 2000) / 1000.0f;
                    particle.pos = wk;
                    float wk2 = (GetRand(50) + 50) / 1000.0f;
                    particle.size = VGet(wk2, wk2, 0.0f);
                    particle.auto_exist_frame_max = GetRand(120) + 1.0f * 60;
                    particle.auto_exist_frame = 0;
                    particle.auto_speed.y = (GetRand(10) + 10) / 10000.0f;
                }
                float pibu = particle.auto_exist_frame / particle.auto_exist_frame_max * 3;
                if (pibu > 2)
                {
                    pibu = 3 - pibu;
                }
                else if (pibu > 0.5f)
                {
                    pibu = 1.0f;
                }
                else
                {
                    pibu += 0.5f;
                }
                particle.alpha_rate = pibu / 2;
            }


        }
    }
}
