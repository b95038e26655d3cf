/*
 * Models terrain blocks, characters and trigger areas for a platform action game built on DxLib. A
 * Block turns per-face flags into textured Polygon faces and a rectangle in the x-y plane, and
 * Block.Detect tests a Chara against that rectangle. It snaps the character onto flat tops and
 * slopes, stops it at ceilings and walls, and reports the surface its shadow should fall on. Chara
 * extends Polygon with per-frame timers: Air applies jump or gravity and then clears every contact
 * flag, Detect calls set them again, and each pos assignment refreshes the vertices and the
 * shadow. EventProcess latches a flag once a character's box overlaps its area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DxLibDLL;

namespace mirilio
{
    /// <summary>
    /// A piece of terrain whose collision rectangle spans pos to pos+size in x and y, while z only
    /// matters for drawing and the camera checks.
    /// </summary>
    class Block
    {
        public int id_move_pattern = 0;
        public int id_auto_move_status = 0;
        public float auto_move_timer = 0.0f;

        // 絶対座標
        private DX.VECTOR _pos;
        /// <summary>
        /// Assigning a different value moves the whole block at once: the old position goes to
        /// pos_pre, every face polygon is shifted by the same delta, and the collision corners and
        /// center are rebuilt. Assigning an equal value does nothing, so pos_pre keeps the position
        /// before the last real move.
        /// </summary>
        public DX.VECTOR pos
        {
            get
            {
                return _pos;
            }
            set
            {
                // 座標が変更されていた場合
                if (!_pos.Equals(value))
                {
                    // 移動する前に、現在の座標を前の座標に設定する
                    pos_pre = _pos;

                    // 移動距離を算出する
                    DX.VECTOR pos_add = DX.VSub(value, _pos);

                    // 座標を変更する
                    _pos = value;

                    // Faces are shifted by the delta rather than rebuilt, because each face sits
                    // at its own offset from pos chosen in the constructor, for example the right
                    // face at +size.x.
                    foreach (Polygon polygon in polygon_array)
                    {
                        polygon.pos = DX.VAdd(polygon.pos, pos_add);
                    }

                    // Corners are ordered bottom-left, bottom-right, top-left, top-right;
                    // detect_bottom and detect_left read index 0, detect_right index 1 and
                    // detect_top index 2, so this order must match the constructor's.
                    pos_detect_array[0] = DX.VGet(0, 0, 0);
                    pos_detect_array[1] = DX.VGet(size.x, 0, 0);
                    pos_detect_array[2] = DX.VGet(0, size.y, 0);
                    pos_detect_array[3] = DX.VGet(size.x, size.y, 0);
                    for (int i = 0; i < pos_detect_array.Length; i++)
                    {
                        pos_detect_array[i] = DX.VAdd(pos_detect_array[i], pos);
                    }

                    pos_center = DX.VAdd(pos, DX.VGet(size_half.x, size_half.y, 0.0f));
                }
            }
        }
        public float x
        {
            get
            {
                return pos.x;
            }
        }
        public float y
        {
            get
            {
                return pos.y;
            }
        }
        public float z
        {
            get
            {
                return pos.z;
            }
        }
        /// <summary>
        /// Position before the last real move; Detect adds pos.x - pos_pre.x to a character
        /// standing on top so it rides along with a moving block.
        /// </summary>
        public DX.VECTOR pos_pre;
        private DX.VECTOR pos_center;

        // 上面のインデックス
        private int id_top = -1;
        /// <summary>
        /// Set once in the constructor and never changed in this class.
        /// </summary>
        public DX.VECTOR pos_init;

        public DX.VECTOR[] pos_detect_array = new DX.VECTOR[4];

        public float detect_top
        {
            get
            {
                return pos_detect_array[2].y;
            }
        }

        public float detect_bottom
        {
            get
            {
                return pos_detect_array[0].y;
            }
        }

        public float detect_left
        {
            get
            {
                return pos_detect_array[0].x;
            }
        }

        public float detect_right
        {
            get
            {
                return pos_detect_array[1].x;
            }
        }

        public DX.VECTOR auto_speed;

        /// <summary>
        /// DxLib's CheckCameraViewClip_Box returns FALSE when the box is inside the view, so this
        /// is true when the block is visible. The box is padded by half the width on each side and
        /// twice the height above and below, so a block counts as in view a little before it
        /// reaches the screen.
        /// </summary>
        public bool is_camera_in
        {
            get
            {
                return
                    DX.CheckCameraViewClip_Box(DX.VAdd(pos_detect_array[0], DX.VGet(-size.x * 0.5f, -size.y * 2.0f, 0)),
                    DX.VAdd(pos_detect_array[3], DX.VGet(size.x * 0.5f, size.y * 2.0f, size.z))) == DX.FALSE;
            }
        }

        public bool is_camera_in_over
        {
            get
            {
                // Also true when the center is near Polygon.camera_center_pos: the distance is
                // multiplied by 20 before it is compared with both radii. For example with
                // detect_radius 1.4 and camera_radius 30, a center 1.5 units away passes because
                // 30 < 31.4.
                return is_camera_in || DX.VSize(DX.VSub(pos_center, Polygon.camera_center_pos)) * 20.0f < detect_radius + Polygon.camera_radius;
            }
        }

        // サイズ
        private DX.VECTOR size;

        // サイズの半分
        private DX.VECTOR size_half;

        /// <summary>
        /// Half the diagonal of the x-y rectangle, e.g. size 4×2 gives sqrt(2²+1²) ≈ 2.24; added to
        /// the character's radius for a cheap circle test before the edge checks.
        /// </summary>
        private float detect_radius;

        // ブロックの面
        private Definition.IdSurface[] id_surface_array;

        // 描画するかのフラグ
        private bool[] is_surface_array;

        // ブロックの傾き
        private Definition.IdSlope id_slope;

        // ポリゴン
        private Polygon[] polygon_array;

        /// <summary>
        /// graph_info_array needs one entry per true flag in is_surface_array, in index order; an
        /// entry is consumed even when its face ends up not drawn, so textures stay paired with
        /// their surfaces.
        /// </summary>
        public Block(DX.VECTOR pos, DX.VECTOR size, bool[] is_surface_array, Definition.IdSlope id_slope, GraphInfo[] graph_info_array)
        {
            // 座標
            _pos = pos;
            pos_pre = _pos;
            pos_init = _pos;

            // サイズ
            this.size = size;
            size_half = DX.VScale(size, 0.5f);

            this.is_surface_array = is_surface_array;

            // ブロックを生成
            List<Polygon> polygon_list = new List<Polygon>();
            int graph_count = 0;
            this.id_slope = id_slope;
            // The loop index is cast to the surface id, so the flag array is ordered like
            // Definition.IdSurface.
            for(int i = 0; i < is_surface_array.Length; i++)
            {
                if (is_surface_array[i])
                {
                    // 座標とサイズ
                    DX.VECTOR pos_rel, pos_size;
                    Definition.IdSurface id_surface = (Definition.IdSurface)i;
                    bool is_draw = true;
                    switch (id_surface)
                    {
                        case Definition.IdSurface.front:
                        case Definition.IdSurface.front_top:
                            // 平坦か上り坂ならpos、下り坂ならsize.y分上にずらす
                            if (id_slope == Definition.IdSlope.flat || id_slope == Definition.IdSlope.up)
                            {
                                pos_rel = pos;
                            }
                            else
                            {
                                pos_rel = DX.VAdd(pos, DX.VGet(0.0f, size.y, 0.0f));
                            }
                            pos_size = DX.VGet(size.x, size.y, 0);
                            break;
                        case Definition.IdSurface.top:
                            // Remembered so Detect knows the block has a top and runs the
                            // shadow-only search.
                            id_top = i;
                            // A flat top is a zero-height quad at the top edge; a sloped top keeps
                            // the full height in pos_size and passes id_slope on to its Polygon,
                            // starting at pos for an up slope and at the top edge for a down
                            // slope.
                            if (id_slope == Definition.IdSlope.flat || id_slope == Definition.IdSlope.down)
                            {
                                pos_rel = DX.VAdd(pos, DX.VGet(0.0f, size.y, 0.0f));
                            }
                            else
                            {
                                pos_rel = pos;
                            }
                            if (id_slope == Definition.IdSlope.flat)
                            {
                                pos_size = DX.VGet(size.x, 0, size.z);
                            }
                            else
                            {
                                pos_size = DX.VGet(size.x, size.y, size.z);
                            }
                            break;
                        case Definition.IdSurface.bottom:
                            pos_rel = pos;
                            pos_size = DX.VGet(size.x, 0, size.z);
                            break;
                        // Side faces have zero width. An up slope has no left face and a down
                        // slope no right face, because the slope formulas in Detect put the
                        // surface at zero height on that side.
                        case Definition.IdSurface.left:
                            pos_rel = pos;
                            pos_size = DX.VGet(0, size.y, size.z);
                            // 上坂の場合は非描画
                            if (id_slope == Definition.IdSlope.up)
                            {
                                is_draw = false;
                            }
                            break;
                        case Definition.IdSurface.right:
                            pos_rel = DX.VAdd(pos, DX.VGet(size.x, 0.0f, 0.0f));
                            pos_size = DX.VGet(0, size.y, size.z);
                            // 下坂の場合は非描画
                            if (id_slope == Definition.IdSlope.down)
                            {
                                is_draw = false;
                            }
                            break;
                        // Any other surface id gets a zero-size polygon at pos.
                        default:
                            pos_rel = pos;
                            pos_size = DX.VGet(0, 0, 0);
                            break;
                    }

                    if (is_draw)
                    {
                        // ポリゴンを追加する
                        polygon_list.Add(new Polygon(pos_rel, pos_size, graph_info_array[graph_count], true, id_surface, id_slope, true));
                    }
                    else
                    {
                        // Clearing the flag also means Detect treats the block as having no face
                        // on that side.
                        this.is_surface_array[i] = false;
                    }

                    graph_count++;
                }
            }

            // 配列に変換
            polygon_array = polygon_list.ToArray();

            // 当たり判定する面に変換する
            if(is_surface_array[0])
            {
                // The loop below starts at 1 and never lists index 0, so that face is taken off
                // the count used to size the collision list.
                graph_count--;
            }
            id_surface_array = new Definition.IdSurface[graph_count];
            graph_count = 0;
            for (int i = 1; i < is_surface_array.Length; i++)
            {
                if (is_surface_array[i])
                {
                    id_surface_array[graph_count] = (Definition.IdSurface)i;
                    graph_count++;
                }
            }

            // 中心座標
            pos_center = DX.VAdd(pos, DX.VGet(size_half.x, size_half.y, 0.0f));

            // 検索用座標
            pos_detect_array[0] = DX.VGet(0, 0, 0);
            pos_detect_array[1] = DX.VGet(size.x, 0, 0);
            pos_detect_array[2] = DX.VGet(0, size.y, 0);
            pos_detect_array[3] = DX.VGet(size.x, size.y, 0);
            for (int i = 0; i < pos_detect_array.Length; i++)
            {
                pos_detect_array[i] = DX.VAdd(pos_detect_array[i], pos);
            }
            detect_radius = DX.VSize(DX.VSub(pos_center, pos));
        }

        /// <summary>
        /// Tests one character against this block, moves it out of contact, sets its contact flags
        /// and returns true if any surface was touched. Pushes and flags only happen when
        /// target.is_detect_process is true; otherwise the hit is only reported. The shadow search
        /// at the end runs even when the circle test fails.
        /// </summary>
        public bool Detect(Chara target)
        {
            float target_distance = DX.VSize(DX.VSub(pos_center, target.pos_center));
            float distance = detect_radius + target.detect_radius;

            // 足場判定を行ったか
            bool is_platform = false;

            // 当たったか
            bool is_stroke = false;

            // 下の当たり判定を行うかどうか
            bool is_shadow_ground = true;

            // When the character sticks out past an edge that has a side face, is_shadow_ground
            // becomes false and is handed to ShadowGround as is_not_shadow_cliff, so RefreshShadow
            // cuts the shadow at the block's edges.
            float shadow_ground_left_offset = 0.0f, shadow_ground_right_offset = 0.0f;

            if(target.detect_left < detect_left && is_surface_array[(int)Definition.IdSurface.left])
            {
                is_shadow_ground = false;
                // A character hanging past a left face has to reach at least 0.25 inside the left
                // edge to land on the top.
                shadow_ground_left_offset = 0.25f;
            }
            if(target.detect_right > detect_right && is_surface_array[(int)Definition.IdSurface.right])
            {
                if (is_shadow_ground)
                {
                    is_shadow_ground = false;
                }
            }
            // The right inset is set on every call, so a character whose left edge lies within
            // 0.25 of the block's right edge never lands on the top.
            shadow_ground_right_offset = 0.25f;

            {
                // Broad phase: e.g. radii 2.24 and 1.0 only allow the edge checks when the centers
                // are at most 3.24 apart.
                if (target_distance <= distance)
                {
                    for (int i = 0; i < id_surface_array.Length; i++)
                    {
                        // ブロックの面と当たっているかチェック
                        Definition.IdSurface id_surface = id_surface_array[i];
                        switch (id_surface)
                        {
                            case Definition.IdSurface.top:
                                if (target.detect_right >= detect_left + shadow_ground_left_offset && target.detect_left <= detect_right - shadow_ground_right_offset)
                                {
                                    if (id_slope == Definition.IdSlope.flat)
                                    {
                                        // Lands only when the character's bottom is at most 0.5
                                        // below the top and not above it; with top 5, bottoms from
                                        // 4.5 to 5 land and 4.4 does not.
                                        if (target.detect_bottom <= detect_top && target.detect_bottom >= detect_top - 0.5f)
                                        {
                                            if (target.is_detect_process == true)
                                            {
                                                is_platform = true;

                                                // 接地フラグを立てる
                                                target.Ground(true);

                                                // 影接地フラグを立てる
                                                target.ShadowGround(true, detect_top, detect_left, detect_right, is_shadow_ground);

                                                // キャラクターを足場の上に移動する
                                                float pos_add_x = pos.x - pos_pre.x;
                                                // The x term carries the character by the block's
                                                // last horizontal move, and the y term sets its y to
                                                // detect_top; the assignment goes through Chara.pos,
                                                // so vertices and shadow are refreshed.
                                                target.pos = DX.VAdd(target.pos, DX.VGet(pos_add_x, -target.y + detect_top, 0));
                                            }
                                            is_stroke = true;
                                        }
                                    }
                                    else
                                    {
                                        // For slopes the band runs from 0.5 below the block's
                                        // bottom to its top, and the exact surface height is then
                                        // taken at the character's bottom-center x.
                                        if (target.detect_bottom <= detect_top && target.detect_bottom >= detect_bottom - 0.5f)
                                        {
                                            // ブロックの上端を、キャラクターのX座標から+Y方向に移動してY座標を算出する
                                            float pos_x = target.pos_bottom_center.x - detect_left;
                                            float pos_y;
                                            if (id_slope == Definition.IdSlope.up)
                                            {
                                                // E.g. block left 10, size 4×2, bottom 0, character
                                                // at x 11: pos_x is 1, so an up slope gives 2/4×1+0
                                                // = 0.5 and a down slope gives -0.5+2 = 1.5.
                                                pos_y = size.y / size.x * pos_x + detect_bottom;
                                            }
                                            else
                                            {
                                                pos_y = -size.y / size.x * pos_x + detect_top;
                                            }

                                            // キャラクターの下端が、ブロックの位置より上だった場合当たっている
                                            if (target.detect_bottom <= pos_y)
                                            {
                                                if (target.is_detect_process == true)
                                                {
                                                    is_platform = true;

                                                    // 接地フラグを立てる
                                                    target.Ground(true);

                                                    // 影接地フラグを立てる
                                                    target.ShadowGround(true, pos_y + 0.01f, detect_left, detect_right, is_shadow_ground);

                                                    // キャラクターを坂の上に移動する
                                                    target.pos = DX.VAdd(target.pos, DX.VGet(0, -target.y + pos_y, 0));
                                                }
                                                is_stroke = true;
                                            }
                                        }
                                    }
                                }
                                break;
                            case Definition.IdSurface.bottom:
                                // 頭上判定
                                if (target.detect_right >= detect_left && target.detect_left <= detect_right && target.detect_top <= detect_bottom + 0.5f && target.detect_top >= detect_bottom - 0.1f)
                                {
                                    // A ceiling hit needs horizontal overlap and the character's
                                    // top between 0.1 below and 0.5 above the block's bottom;
                                    // Head(true) zeroes jump_frame so the rise stops.
                                    if (target.is_detect_process == true)
                                    {
                                        // 頭フラグを立てる
                                        target.Head(true);

                                        // 即死防止
                                        if (target.detect_top >= detect_bottom)
                                        {
                                            // Applied only once the head has passed the bottom
                                            // edge: y is set to detect_bottom minus the
                                            // character's detect_height.
                                            target.pos = DX.VAdd(target.pos, DX.VGet(0.0f, -target.y + detect_bottom - target.detect_height, 0.0f));
                                        }
                                    }
                                    is_stroke = true;
                                }
                                break;
                            case Definition.IdSurface.left:
                                // 壁判定
                                if (target.is_wall == false && target.detect_right >= detect_left && target.detect_right <= detect_left + 1.0f && target.detect_bottom <= detect_top - 0.25f && target.detect_top >= detect_bottom + 0.25f)
                                {
                                    // Needs the character's right edge at most 1.0 past the
                                    // block's left edge and a vertical overlap shrunk by 0.25 at
                                    // each end, so feet resting on the top or a head brushing the
                                    // bottom do not count. A wall already reported since the last
                                    // Air call skips the test.
                                    if (target.is_detect_process == true)
                                    {
                                        // 壁フラグを立てる
                                        target.Wall(true);

                                        // 移動処理をキャンセルする
                                        target.pos = DX.VAdd(target.pos, DX.VGet(-target.x + detect_left - target.detect_width, 0, 0));
                                    }
                                    is_stroke = true;
                                }
                                break;
                            case Definition.IdSurface.right:
                                // Mirror of the left wall: the character's left edge must lie
                                // within 1.0 inside the block's right edge, and x is set to
                                // detect_right.
                                if (target.is_wall == false && target.detect_left <= detect_right && target.detect_left >= detect_right - 1.0f && target.detect_bottom <= detect_top - 0.25f && target.detect_top >= detect_bottom + 0.25f)
                                {
                                    if (target.is_detect_process == true)
                                    {
                                        // 壁フラグを立てる
                                        target.Wall(true);

                                        // 移動処理をキャンセルする
                                        target.pos = DX.VAdd(target.pos, DX.VGet(-target.x + detect_right, 0, 0));
                                    }
                                    is_stroke = true;
                                }
                                break;
                        }
                    }
                }
            }

            // 影接地検索だけ
            if (id_top >= 0)
            {
                // Shadow-only search for blocks with a top that did not land the character: it
                // reports a surface up to 4 units below the character's bottom, the same height at
                // which RefreshShadow shrinks the shadow to nothing. ShadowGround keeps the
                // highest report, so the nearest top below wins.
                if (is_platform == false)
                {
                    // Both sides use a 0.25 inset here, unlike the landing check.
                    if (target.detect_right >= detect_left + 0.25f && target.detect_left <= detect_right - 0.25f)
                    {
                        if (id_slope == Definition.IdSlope.flat)
                        {
                            // E.g. top 5: bottoms from 4.75 up to 9 cast a shadow on it.
                            if (target.detect_bottom <= detect_top + 4.0f && target.detect_bottom >= detect_top - 0.25f)
                            {
                                // 影接地フラグを立てる
                                target.ShadowGround(true, detect_top, detect_left, detect_right, is_shadow_ground);
                            }
                        }
                        else
                        {
                            // ブロックの上端を、キャラクターのX座標から+Y方向に移動してY座標を算出する
                            float pos_x = target.pos_bottom_center.x - detect_left;
                            float pos_y;
                            if (id_slope == Definition.IdSlope.up)
                            {
                                pos_y = size.y / size.x * pos_x + detect_bottom;
                            }
                            else
                            {
                                pos_y = -size.y / size.x * pos_x + detect_top;
                            }
                            if (target.detect_bottom <= pos_y + 4.0f && target.detect_bottom >= pos_y - 0.25f)
                            {
                                // 影接地フラグを立てる
                                target.ShadowGround(true, pos_y + 0.01f, detect_left, detect_right, is_shadow_ground);
                            }
                        }
                    }
                }
            }
            if (is_stroke)
            {
                // Only ever set to true here; Air clears it.
                target._is_detect_block = is_stroke;
            }
            return is_stroke;
        }

        public void Draw()
        {
            foreach (Polygon polygon in polygon_array)
            {
                polygon.Draw();
            }
        }
    }

    /// <summary>
    /// A character drawn as one front-facing Polygon with a shadow quad under it. Its jump,
    /// gravity, attack, guard, damage, invincibility and auto-action timers are counted down by Air
    /// and Run, and IsAllowAction is true only while the damage, attack, guard and auto-action
    /// timers are at or below zero.
    /// </summary>
    class Chara : Polygon
    {
        // 敵キャラかどうか
        public bool is_enemy = true;
        public bool is_boss = false;

        // 自身のID
        public Definition.IdChara id_chara;

        /// <summary>
        /// Uses the view-clip test on the detect corners padded by half the size sideways and
        /// downward and by the full height above; true when that box is in view or life has reached
        /// 0.
        /// </summary>
        public bool is_camera_in_over
        {
            get
            {
                return
                    DX.CheckCameraViewClip_Box(DX.VAdd(pos_detect_array[0], DX.VGet(-size_half.x, -size_half.y, 0)),
                    DX.VAdd(pos_detect_array[3], DX.VGet(size_half.x, size.y, 0))) == DX.FALSE ||
                    life <= 0;
            }
        }

        private int _id_pattern_action = 0;
        /// <summary>
        /// Changing the pattern restarts its status sequence at 0, e.g. going from pattern 2 to 3
        /// resets id_action_status from 4 to 0; assigning the same value keeps the current status.
        /// </summary>
        public int id_pattern_action
        {
            get
            {
                return _id_pattern_action;
            }
            set
            {
                if (_id_pattern_action != value)
                {
                    id_action_status = 0;
                    _id_pattern_action = value;
                }
            }
        }

        public int id_action_status = 0;
        public int id_item = 0;
        public List<Chara> item_list = new List<Chara>();

        private float _life = 3.0f;
        /// <summary>
        /// Never stored below 0: subtracting 5 from 3 leaves 0. There is no upper clamp against
        /// life_max.
        /// </summary>
        public float life
        {
            get
            {
                return _life;
            }
            set
            {
                _life = value;
                if(_life < 0.0f)
                {
                    _life = 0.0f;
                }
            }
        }

        private float _life_max = 3.0f;
        /// <summary>
        /// Setting the maximum also refills life to it.
        /// </summary>
        public float life_max
        {
            get
            {
                return _life_max;
            }
            set
            {
                _life_max = value;
                _life = value;
            }
        }

        public float run_speed = 0.05f;
        public float jump_speed = 0.1f;
        public float gravity_speed = -0.1f;
        public float rotate_speed = 0.2f;

        // 連打防止用
        public float attack_next_frame = 0.0f;
        public float attack_next_frame_max = 30.0f;
        public float jump_counter = 0.0f;
        public float jump_counter_max = 2.0f;
        private float jump_frame = 0.0f;
        private float jump_frame_max = 30.0f;
        public float bound_counter = 0.0f;
        public float bound_counter_max = 4.0f;
        public Polygon shadow;        // 影ポリゴン
        public static GraphInfo shadow_graphinfo;    // 影画像情報
        public bool is_break_polygon = false;       // ポリゴンを破壊するか

        public bool is_gravity = true;
        public bool is_reset_rotate = true;
        private float gravity_frame = 0;
        private float gravity_frame_max = 30;

        public bool is_detect_process = true;

        // 攻撃判定関連
        public int attack_counter = 0;
        public float attack_frame = 0;
        public float attack_frame_max = 30;
        public float guard_frame = 0;
        public float guard_frame_max = 30;

        // ダメージ表現
        public bool is_damaged = false;
        private float _damage_frame = 0;
        /// <summary>
        /// Assigning exactly damage_frame_max sets is_damaged, as Damage does when knockback
        /// starts; the countdown in Run does not trigger it, and nothing in this class clears it.
        /// </summary>
        public float damage_frame
        {
            get
            {
                return _damage_frame;
            }
            set
            {
                _damage_frame = value;
                if (value == damage_frame_max)
                {
                    is_damaged = true;
                }
            }
        }
        public float damage_frame_max = 30;
        public float muteki_frame = 0.0f;
        public float muteki_frame_max = 0.0f;

        // 自動行動関連
        public float auto_action_frame;
        public float _sub_auto_action_frame;
        public float _sub_auto_action_frame_max;
        public float _auto_action_frame_max;

        // 影制御関連
        public float shadow_left;
        public float shadow_right;
        public float shadow_bottom;
        public bool is_ground;
        public bool is_shadow_ground;           // 影の足場に立っているか
        public bool is_not_shadow_cliff;        // 影が左右に延長されているか
        public bool is_head;
        public bool is_wall;
        public bool _is_detect_block;
        /// <summary>
        /// Three quarters of the drawn detect width, zero height and 0.5 deep; e.g. detect width
        /// 1.2 at size_rate 1 gives 0.9.
        /// </summary>
        public DX.VECTOR size_shadow
        {
            get
            {
                return DX.VGet(graph_info.size_detect.x * size_rate.x * 0.75f, 0.0f, 0.5f);
            }
        }
        /// <summary>
        /// Maps to the vertices' diffuse alpha byte: 0.25 becomes (byte)63.75 = 63, and reading
        /// back gives 63/255 ≈ 0.247. The getter reads vertex 0 only, relying on the setter having
        /// given all vertices the same alpha.
        /// </summary>
        public float alpha_rate
        {
            get
            {
                return (vertex_array[0].dif.a) / (float)(255.0f);
            }
            set
            {
                byte alpha = (byte)(value * 255.0f);
                for (int i = 0; i < vertex_array.Length; i++)
                {
                    vertex_array[i].dif.a = alpha;
                }
                // 影ポリゴンにも反映する
                if (shadow != null)
                {
                    shadow.alpha_rate = value;
                }
            }
        }
        /// <summary>
        /// Builds the current graphic's attack boxes in world space: each box in
        /// graph_info.pos_detect_attack_list has 4 points scaled by size_rate and placed relative
        /// to pos minus the graphic's offset, with pos_flip used when flipped. Every read allocates
        /// new arrays.
        /// </summary>
        public DX.VECTOR[][] pos_detect_attack_array
        {
            get
            {
                DX.VECTOR[][] result = new DX.VECTOR[graph_info.pos_detect_attack_list.Count][];
                DX.VECTOR pos_attack = pos;
                pos_attack.y -= graph_info.pos.y;
                if (is_flip == false)
                {
                    pos_attack.x -= graph_info.pos.x * size_rate.x;
                }
                else
                {
                    pos_attack.x += graph_info.pos_flip.x * size_rate.x;
                }
                for (int i = 0; i < result.GetLength(0); i++)
                {
                    result[i] = new DX.VECTOR[4];
                    for (int j = 0; j < result[i].GetLength(0); j++)
                    {
                        result[i][j] = DX.VAdd(pos_attack, DX.VGet(graph_info.pos_detect_attack_list[i][j].x * size_rate.x, graph_info.pos_detect_attack_list[i][j].y * size_rate.y, 0));
                    }
                }
                return result;
            }
        }
        public bool IsAllowAction
        {
            get
            {
                return damage_frame <= 0 && attack_frame <= 0 && guard_frame <= 0 && auto_action_frame <= 0;
            }
        }
        public bool is_detect_block
        {
            get
            {
                return is_ground || is_head || is_wall || _is_detect_block;
            }
        }
        /// <summary>
        /// True when the character touches a wall while also on the ground or under a ceiling, and
        /// has a shadow surface below.
        /// </summary>
        public bool IsDetectEnd
        {
            get
            {
                return ((is_ground && is_wall) || (is_head && is_wall)) && is_shadow_ground;
            }
        }
        public float sub_auto_action_frame
        {
            get
            {
                return _sub_auto_action_frame;
            }
            set
            {
                _sub_auto_action_frame = value;
            }
        }
        public float sub_auto_action_frame_max
        {
            get
            {
                return _sub_auto_action_frame_max;
            }
            // Setting the maximum also restarts the current counter at that value.
            set
            {
                _sub_auto_action_frame_max = value;
                _sub_auto_action_frame = value;
            }
        }
        public float auto_action_frame_max
        {
            get
            {
                return _auto_action_frame_max;
            }
            // Setting the maximum starts the countdown, which keeps IsAllowAction false until Run
            // has counted auto_action_frame down.
            set
            {
                _auto_action_frame_max = value;
                auto_action_frame = value;
            }
        }

        /// <summary>
        /// The static shadow_graphinfo is read here, so it should hold the shadow graphic before
        /// the first Chara is built.
        /// </summary>
        public Chara(DX.VECTOR pos, DX.VECTOR size, GraphInfo graph_info, bool is_uv_loop) : base(pos, size, graph_info, is_uv_loop, Definition.IdSurface.front, Definition.IdSlope.flat, false)
        {
            shadow = new Polygon(pos, size_shadow, shadow_graphinfo, false, Definition.IdSurface.top, Definition.IdSlope.flat, false);
        }

        /// <summary>
        /// Hides Polygon.pos: only assignments through a Chara reference run this setter, which
        /// keeps the shadow in step. Falling below y -50 puts the character back at pos_init.
        /// </summary>
        public new DX.VECTOR pos
        {
            get
            {
                return _pos;
            }
            set
            {
                _pos = value;

                // 場外落下処理
                if (_pos.y < -50.0f)
                {
                    _pos = pos_init;
                }

                // 基底処理
                RefreshVertexPosition();

                // 影制御
                RefreshShadow();
            }
        }

        /// <summary>
        /// The shadow is drawn before the body and only while a surface below has been reported
        /// since the last Air call.
        /// </summary>
        public void Draw()
        {
            // 影
            if(is_shadow_ground)
            {
                shadow.Draw();
            }

            // 基底処理
            base.Draw();
        }

        /// <summary>
        /// Bosses get no bar here. The frame is 20 pixels per point of life_max and 10 high,
        /// centred on the character's screen x just above detect_top; e.g. life_max 3 gives a
        /// 60-pixel frame, and at life 1.5 the red fill is (60-2)×0.5 = 29 pixels inside a 1-pixel
        /// border.
        /// </summary>
        public void DrawLife()
        {
            if (is_boss == true)
            {
                return;
            }

            float life_width = 20.0f * life_max;
            float life_height = 10.0f;
            DX.VECTOR pos_life = pos_center;
            pos_life.y = detect_top + 0.225f;
            pos_life = DX.ConvWorldPosToScreenPos(pos_life);
            pos_life.x -= life_width / 2.0f;
            DX.DrawBoxAA(pos_life.x, pos_life.y, pos_life.x + life_width, pos_life.y + life_height, DX.GetColor(0, 0, 0), 1);

            life_width -= 2.0f;
            life_width *= (life / life_max);
            DX.DrawBoxAA(pos_life.x + 1.0f, pos_life.y + 1.0f, pos_life.x + 1.0f + life_width, pos_life.y + life_height - 1.0f, DX.GetColor(255, 0, 0), 1);
        }

        // 影制御
        private void RefreshShadow()
        {
            // 影大きさ
            if (is_shadow_ground)
            {
                // The shadow shrinks with height: 1 unit above shadow_bottom gives scale 0.75 and
                // 4 units gives 0, the same 4-unit range Block.Detect searches.
                float alpha_rate = 1.0f - (detect_bottom - shadow_bottom) / 4.0f;
                shadow.size = DX.VScale(size_shadow, alpha_rate);
            }
            else
            {
                return;
            }

            // 影位置
            float shadow_left_rel;
            // graph_info.shadow_left shifts the shadow sideways and is mirrored when the graphic
            // is flipped.
            if (is_flip == false)
            {
                shadow_left_rel = graph_info.shadow_left;
            }
            else
            {
                shadow_left_rel = -graph_info.shadow_left;
            }
            float shadow_bottom_rel;
            if (is_shadow_ground)
            {
                // Puts the shadow at absolute height shadow_bottom + 0.01, just above the reported
                // surface.
                shadow_bottom_rel = -pos_bottom_center.y + shadow_bottom + 0.01f;
            }
            else
            {
                shadow_bottom_rel = 0;
            }
            // Centred under the bottom center in x and moved toward -z by three quarters of its
            // half depth.
            shadow.pos = DX.VAdd(pos_bottom_center, DX.VGet(-shadow.size_half.x + shadow_left_rel, shadow_bottom_rel, -shadow.size_half.z * 0.75f));

            // 影のテクスチャ
            if (is_shadow_ground)
            {
                // When is_not_shadow_cliff is true the full texture is used; otherwise the quad is
                // cut at shadow_left and shadow_right and the UV range is cut to match.
                if (is_not_shadow_cliff == true)
                {
                    shadow.u_start = 0.0f;
                    shadow.u_end = 1.0f;
                }
                else
                {
                    float expand_left = 0.0f;
                    if (shadow.detect_left < shadow_left)
                    {
                        // Left overhang e: width shrinks by e, the quad moves right by e, and
                        // u_start is e over the unscaled shadow width, e.g. e 0.18 on a 0.9 shadow
                        // gives 0.2.
                        expand_left = shadow_left - shadow.detect_left;
                        shadow.size = DX.VGet(shadow.size.x - expand_left, shadow.size.y, shadow.size.z);
                        shadow.pos = DX.VGet(shadow.x + expand_left, shadow.y, shadow.z);
                        shadow.u_start = expand_left / size_shadow.x;
                    }
                    else
                    {
                        shadow.u_start = 0.0f;
                    }

                    if (shadow.detect_right > shadow_right)
                    {
                        // Right overhang e: width shrinks by 0.75e and x moves left by 0.25e, so
                        // the right edge comes in by e; e.g. e 0.4 narrows by 0.3, shifts by 0.1,
                        // and u_end is 1 - 0.4/size_shadow.x.
                        expand_left = shadow.detect_right - shadow_right;
                        shadow.size = DX.VGet(shadow.size.x - expand_left * 0.75f, shadow.size.y, shadow.size.z);
                        shadow.pos = DX.VGet(shadow.x - expand_left * 0.25f, shadow.y, shadow.z);
                        shadow.u_end = 1.0f - expand_left / size_shadow.x;
                    }
                    else
                    {
                        shadow.u_end = 1.0f;
                    }
                }
                // UVs are applied once both edges are set.
                shadow.RefreshUV();
            }
        }

        // 当たり判定を計算する
        public bool DetectSub(Polygon target, ref DX.VECTOR pos_center_detect)
        {
            // Checks whether any of this character's attack boxes overlaps the target's detect
            // box; on the first hit it writes that box's center to pos_center_detect and returns
            // true, otherwise pos_center_detect is left unchanged. The circle test uses 1.5 times
            // both radii.
            float target_distance = DX.VSize(DX.VSub(pos_center, target.pos_center));
            float distance = (detect_radius + target.detect_radius) * 1.5f;

            // 大まかに計算する
            if (target_distance <= distance)
            {
                // キャラクターごとの割合を算出する
                DX.VECTOR[][] pos_box_array = pos_detect_attack_array;

                // 攻撃判定がなければ弾く
                int pos_box_array_length = pos_detect_attack_array.GetLength(0);
                // A graphic with no attack boxes never hits.
                if (pos_box_array_length <= 0)
                {
                    return false;
                }

                // 現在の攻撃判定でループを行う
                for (int i = 0; i < pos_box_array.Length; i++)
                {
                    // 大きさ
                    float offset_x = (pos_box_array[i][1].x - pos_box_array[i][0].x) / 2.0f;
                    // Half sizes read corners 1 and 2 against corner 0, so the boxes follow the
                    // same bottom-left, bottom-right, top-left, top-right order as the detect
                    // corners.
                    float offset_y = (pos_box_array[i][2].y - pos_box_array[i][0].y) / 2.0f;

                    // 攻撃判定の中心座標
                    DX.VECTOR pos_center_attack = DX.VAdd(DX.VScale(DX.VSub(pos_box_array[i][3], pos_box_array[i][0]), 0.5f), pos_box_array[i][0]);

                    // 攻撃判定との中心座標の差
                    DX.VECTOR pos_dif = DX.VSub(target.pos_center, pos_center_attack);
                    // Overlap holds when the gap between centers on each axis is at most the sum
                    // of half sizes. E.g. attack half sizes 0.5×0.5 at (2,1) and a target with
                    // half sizes 0.5×0.5 centered at (2.8,1.2): 0.8 ≤ 1.0 and 0.2 ≤ 1.0, so it
                    // hits.
                    pos_dif.x = (float)Math.Abs(pos_dif.x);
                    pos_dif.y = (float)Math.Abs(pos_dif.y);

                    // 当たり判定を行う
                    bool is_detect_x = pos_dif.x <= offset_x + (target.detect_right - target.detect_left) / 2.0f;
                    bool is_detect_y = pos_dif.y <= offset_y + (target.detect_top - target.detect_bottom) / 2.0f;
                    if (is_detect_x && is_detect_y)
                    {
                        // 座標が返されていたなら、当たっている
                        pos_center_detect = pos_center_attack;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The auto_action_frame_max setter also starts auto_action_frame at wait_frame, so the new
        /// status waits that many Run calls.
        /// </summary>
        public void SetNextIdActionStatus(int id_action_status, float wait_frame)
        {
            this.id_action_status = id_action_status;
            auto_action_frame_max = wait_frame;
        }

        /// <summary>
        /// Steps by run_speed times rate, e.g. 0.05 per call at rate 1, through pos so the shadow
        /// follows; the graphic is flipped only when the direction changes.
        /// </summary>
        public void Move(bool is_right, float rate)
        {
            if (is_right)
            {
                pos = DX.VAdd(pos, DX.VGet(run_speed * rate, 0, 0));
            }
            else
            {
                pos = DX.VAdd(pos, DX.VGet(-run_speed * rate, 0, 0));
            }

            // 方向転換
            if (this.is_right != is_right)
            {
                this.is_right = is_right;
                FlipGraph(is_right);
            }
        }

        /// <summary>
        /// Allowed on the ground or while jump_counter is below jump_counter_max (default 2, one
        /// extra jump in the air). Starting a jump refills jump_frame, which Air turns into rising
        /// speed, and clears gravity_frame so the fall afterwards starts slowly again.
        /// </summary>
        public void Jump()
        {
            if (is_ground || jump_counter < jump_counter_max)
            {
                if (is_ground)
                {
                    jump_counter = 1;
                }
                else
                {
                    jump_counter++;
                }
                jump_frame = jump_frame_max;
                gravity_frame = 0;
            }
        }

        /// <summary>
        /// Each grounded bounce scales auto_speed.x, jump_speed and jump_frame_max by 1 -
        /// bound_counter/bound_counter_max and jumps again. With the default maximum 4 the factors
        /// are 0.75, 0.5, 0.25 and 0, and they compound: jump_speed 0.1 becomes 0.075, 0.0375,
        /// about 0.0094, then 0, and stays changed. Once the count reaches the maximum, horizontal
        /// speed is zeroed.
        /// </summary>
        public void Bound()
        {
            if (bound_counter < bound_counter_max)
            {
                if (is_ground)
                {
                    bound_counter++;
                    float black_rate = 1.0f - (bound_counter / bound_counter_max);
                    auto_speed.x *= black_rate;
                    jump_speed *= black_rate;
                    jump_frame_max *= black_rate;
                    Jump();
                }
            }
            else
            {
                auto_speed.x = 0.0f;
            }
        }

        // 接地フラグ
        public void Ground(bool is_ground)
        {
            // Landing ends the jump and resets the counter; gravity_frame 1 makes the next fall
            // start from the smallest step.
            this.is_ground = is_ground;
            if (is_ground)
            {
                jump_frame = 0;
                jump_counter = 0;
                gravity_frame = 1;
                if (is_reset_rotate)
                {
                    rotate = 0.0f;
                }
            }
        }

        /// <summary>
        /// While already shadow-grounded, a new report only replaces the stored bounds if its
        /// surface is higher, so when several blocks report in one pass the highest wins. A false
        /// call always overwrites the bounds and clears the flag.
        /// </summary>
        public void ShadowGround(bool is_shadow_ground, float shadow_bottom, float shadow_left, float shadow_right, bool is_not_shadow_cliff)
        {
            bool is_update = false;
            if (is_shadow_ground)
            {
                if (this.is_shadow_ground)
                {
                    if (shadow_bottom > this.shadow_bottom)
                    {
                        is_update = true;
                    }
                }
                else
                {
                    is_update = true;
                }
            }
            else
            {
                is_update = true;
            }

            if (is_update)
            {
                this.shadow_bottom = shadow_bottom;
                this.shadow_left = shadow_left;
                this.shadow_right = shadow_right;
                this.is_not_shadow_cliff = is_not_shadow_cliff;
            }

            // 影接地フラグは常に変更する
            this.is_shadow_ground = is_shadow_ground;
        }

        /// <summary>
        /// Vertical motion for one frame followed by a reset of all contact flags, which
        /// Block.Detect calls then set again. Rising speed falls linearly with jump_frame: with
        /// jump_speed 0.1 and maximum 30, the step is 0.1 at frame 30 and 0.05 at frame 15.
        /// </summary>
        public void Air()
        {
            float jump_rate = jump_frame / jump_frame_max;

            // 回転中か
            if (jump_counter == jump_counter_max && jump_counter_max > 1.0f)
            {
                // The spin runs only on the last allowed jump and only when more than one jump is
                // allowed, turning by rotate_speed each frame toward the facing direction.
                if (is_right)
                {
                    rotate += rotate_speed;
                }
                else
                {
                    rotate -= rotate_speed;
                }
            }

            // ジャンプ
            if (jump_rate > 0)
            {
                pos = DX.VAdd(pos, DX.VGet(0, jump_speed * jump_rate, 0));
                jump_frame--;
            }
            else
            {
                // 落下処理
                float gravity_rate = gravity_frame / gravity_frame_max;
                // A grounded character that is free to act or attacking drops by the full
                // gravity_speed each frame; otherwise the fall ramps up with gravity_frame, e.g.
                // -0.1 × 15/30 = -0.05 at frame 15, reaching full speed from frame 30.
                if ((is_ground && IsAllowAction) || (is_ground && attack_frame > 0.0f))
                {
                    pos = DX.VAdd(pos, DX.VGet(0, gravity_speed, 0));
                }
                else
                {
                    pos = DX.VAdd(pos, DX.VGet(0, gravity_speed * gravity_rate, 0));
                }
                gravity_frame++;
                if (gravity_frame > gravity_frame_max)
                {
                    gravity_frame = gravity_frame_max;
                }
            }

            // すべての足場判定を切る
            Ground(false);
            // With false, ShadowGround always overwrites, so the stored shadow bounds become the
            // shadow quad's own edges until a block reports again.
            ShadowGround(false, shadow.detect_bottom, shadow.detect_left, shadow.detect_right, false);
            Head(false);
            Wall(false);
            _is_detect_block = false;
        }

        // 頭上判定関連
        public void Head(bool is_head)
        {
            this.is_head = is_head;
            if (is_head)
            {
                jump_frame = 0;
            }
        }

        // 壁判定関連
        public void Wall(bool is_wall)
        {
            this.is_wall = is_wall;
        }

        /// <summary>
        /// Starts 120 frames of invincibility only if none is running, so repeated calls do not
        /// extend it.
        /// </summary>
        public void Muteki()
        {
            if (muteki_frame <= 0)
            {
                muteki_frame_max = 2 * 2 * 30;
                muteki_frame = muteki_frame_max;
            }
        }

        /// <summary>
        /// Ignored while a damage animation runs. A hit cancels rotation, jumping and attacks and
        /// sets jump_counter above its maximum, so Jump needs the ground again and Attack, which
        /// needs jump_counter ≤ 1, waits until Ground resets it.
        /// </summary>
        public void Damage(Chara target, float damage, bool is_knockback)
        {
            if (damage_frame <= 0)
            {
                life -= damage;
                rotate = 0;
                jump_frame = 0;
                jump_counter = jump_counter_max + 1;
                attack_frame = 0;
                attack_counter = 0;
                if (is_knockback)
                {
                    // The knockback lasts the current graphic's frame_total, and assigning
                    // damage_frame_max to damage_frame also sets is_damaged through its setter.
                    damage_frame_max = graph_info.frame_total;
                    damage_frame = damage_frame_max;

                    // Pushed away from the attacker at half run speed: run_speed 0.05 gives 0.025,
                    // tripled to 0.075 with upward speed when a non-enemy attacker's id_action is
                    // 5, and 1.5 times that, 0.1125, when the hit leaves no life.
                    if (detect_left < target.detect_left)
                    {
                        auto_speed.x = -run_speed * 0.5f;
                    }
                    else
                    {
                        auto_speed.x = run_speed * 0.5f;
                    }
                    
                    // ナックルアタック
                    if(target.is_enemy == false && target.id_action == 5)
                    {
                        auto_speed.x *= 3.0f;
                        auto_speed.y = jump_speed;
                    }

                    if (life <= 0.0f)
                    {
                        auto_speed.x *= 1.5f;
                    }
                }
            }
        }

        /// <summary>
        /// Starts an attack lasting the current graphic's frame_total, only when none is running
        /// and the character is on the ground or in its first jump.
        /// </summary>
        public void Attack()
        {
            if (attack_frame <= 0 && jump_counter <= 1)
            {
                attack_frame_max = graph_info.frame_total;
                attack_frame = attack_frame_max;
            }
        }

        /// <summary>
        /// Only on the ground and when no guard is running.
        /// </summary>
        public void Guard()
        {
            if (guard_frame <= 0 && is_ground)
            {
                guard_frame_max = graph_info.frame_total;
                guard_frame = guard_frame_max;
            }
        }

        /// <summary>
        /// Counts the timers down once per call. Invincibility always ticks; the others tick one at
        /// a time in the order damage, attack, guard, auto action.
        /// </summary>
        public void Run()
        {
            // 無敵状態
            {
                if(muteki_frame > 0.0f)
                {
                    muteki_frame -= 1.0f;
                    if(muteki_frame <= 0)
                    {
                        alpha_rate = 1.0f;
                    }
                    else
                    {
                        // Alternates alpha every 2 frames: remainders 0 to 1 give 0.25, 2 to 3
                        // give 0.5, and the last frame restores full opacity.
                        if(muteki_frame % 4.0f < 2)
                        {
                            alpha_rate = 0.25f;
                        }
                        else
                        {
                            alpha_rate = 0.5f;
                        }
                    }
                }
            }

            // 操作中の場合
            if (IsAllowAction)
            {
                // 連打防止用
                if (attack_next_frame > 0)
                {
                    attack_next_frame--;
                }
                else
                {
                    // Once attack_next_frame has reached 0, the attack count drops back to 0.
                    attack_counter = 0;
                }
            }
            else
            {
                // ダメージアニメ中の処理
                if (damage_frame > 0.0f)
                {
                    float damage_rate = damage_frame / damage_frame_max;
                    // Knockback motion fades with the remaining frames: at damage_rate 1 with
                    // jump_speed 0.1 and auto_speed.y 0 the character rises 0.05 per frame. Any
                    // auto action is cancelled.
                    pos = DX.VAdd(pos, DX.VGet(auto_speed.x * damage_rate, (jump_speed + auto_speed.y) * 0.5f * damage_rate, 0.0f));
                    auto_action_frame = 0.0f;

                    // ダメージアニメ中の操作は受け付けない
                    damage_frame--;
                    if (damage_frame <= 0.0f)
                    {
                        auto_speed = DX.VGet(0.0f, 0.0f, 0.0f);

                        // 無敵状態にする
                        if(is_enemy == false)
                        {
                            // Only characters with is_enemy false get invincibility after
                            // knockback.
                            Muteki();
                        }
                    }
                }
                else
                {
                    // 攻撃アニメ中
                    if (attack_frame > 0.0f)
                    {
                        attack_frame--;
                    }
                    // ガードアニメ中
                    else if (guard_frame > 0.0f)
                    {
                        guard_frame--;
                    }
                    // 自動行動
                    else if (auto_action_frame > 0.0f)
                    {
                        auto_action_frame--;
                    }
                }
            }
        }
    }
    /// <summary>
    /// A rectangular trigger area; its center is fixed in the constructor, so later changes to pos
    /// do not move the area that Detect checks.
    /// </summary>
    class EventProcess
    {
        // イベント開始フラグ
        public bool is_active = false;

        // 呼び出すイベントのID
        public int id_event;

        // 座標
        public DX.VECTOR pos;
        private DX.VECTOR pos_center;

        // サイズ
        private DX.VECTOR size;
        private DX.VECTOR size_half;

        public EventProcess(DX.VECTOR pos, DX.VECTOR size, int id_event)
        {
            // 座標
            this.pos = pos;

            // サイズ
            this.size = size;
            size_half = DX.VScale(size, 0.5f);

            // 中心座標
            pos_center = DX.VAdd(pos, size_half);

            // 参照するイベントのID
            this.id_event = id_event;
        }

        /// <summary>
        /// Latches is_active when the boxes overlap strictly on x and y; z is ignored and nothing
        /// here resets the flag. E.g. half widths 1 and 2 need centers less than 3 apart on x.
        /// </summary>
        public void Detect(Chara target)
        {
            // 中心座標
            DX.VECTOR pos_dif = DX.VSub(target.pos_center, pos_center);
            pos_dif.x = (float)Math.Abs(pos_dif.x);
            pos_dif.y = (float)Math.Abs(pos_dif.y);

            // 許容値
            float offset_x = target.size_half.x + size_half.x;
            float offset_y = target.size_half.y + size_half.y;

            // 当たり判定
            if(pos_dif.x < offset_x && pos_dif.y < offset_y)
            {
                is_active = true;
            }
        }
    }
}
