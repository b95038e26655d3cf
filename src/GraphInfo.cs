/*
 * Loads the images for one animation through DxLib and works out its size and hit box in units of
 * 100 pixels, which the rest of the game reads from the public fields. The constructor takes one
 * of three loading paths and reads the pixel size of the first frame. It then turns the detect
 * edges from top-down image pixels into bottom-up units and builds the box corners, center and
 * drawing offsets from them. AddDetectAttack adds attack boxes afterward and needs the size that
 * the constructor has already set.
 */
using System.Collections.Generic;
using DxLibDLL;

namespace mirilio
{
    /// <summary>
    /// 画像の情報をまとめて格納するクラス
    /// </summary>
    internal class GraphInfo
    {
        public readonly int id_action;

        //動画のフレーム配列
        public readonly int[] graph_array;
        //描画用の相対座標
        public readonly DX.VECTOR pos;
        public readonly DX.VECTOR pos_flip;
        public readonly DX.VECTOR pos_center; //中心を指す
       
        //シャドー用の左の座標
        public readonly float shadow_left;

        //当たり判定用。主に中心を基準に見ている
        private readonly float detect_left;
        private readonly float detect_top;
        private readonly float detect_right;
        private readonly float detect_bottom;

        //半径。攻撃入力判定の位置を調べるときに使う。
        public readonly float detect_radius;

        //当たり判定の四隅
        public readonly DX.VECTOR[] pos_detect_array = new DX.VECTOR[4];
        //攻撃が含まれている時。時間で位置が異なる場合。
        public List<DX.VECTOR[]> pos_detect_attack_list = new List<DX.VECTOR[]>();

        //画像サイズ・画像の原点を中心とした座標
        public readonly DX.VECTOR size;
        public readonly DX.VECTOR size_half;
        public readonly DX.VECTOR size_detect;
        public readonly DX.VECTOR size_detect_half;
        public readonly float width;
        public readonly float height;

        //右を向いているかどうか
        public readonly bool is_right;

        //一枚の画像が持てるフレームの最大数、基本16。
        public readonly int id_graph_frame_max;

        //画像の枚数
        public int length
        {
            get { return graph_array.Length; }
        }

        //フレーム合計
        public int frame_total
        {
            get { return length * id_graph_frame_max; }
        }

        /// <summary>
        /// 画像を読み込み、当たり判定を初期化する
        /// </summary>
        public GraphInfo(int id_action, string folderpath, string filename,
            float detect_left, float detect_top, float detect_right, float detect_bottom,
            float shadow_left, int num_file, int id_graph_frame_max, bool is_right, int div)
        {
            this.id_action = id_action;

            //num_file>1　は1枚で複数行を敷いているもの
            if (num_file > 1)    //ファイルは複数あるか
            {
                graph_array = new int[num_file];
                // Numbered files are read as filename_000.png, filename_001.png and so on, and no
                // more than AnimationFileTotal (20) of them are loaded, whatever num_file says.
                for (int i = 0; i < graph_array.Length && i < Definition.AnimationFileTotal; i++)   //ファイル名を最大20項目まで調べる
                {
                    graph_array[i] = DX.LoadGraph($"{folderpath}/{filename}/{filename}_{i:D3}.png");
                }
                this.id_graph_frame_max = id_graph_frame_max;
            }
            else if (div <= 1)
            {
                graph_array = new int[1];
                graph_array[0] = DX.LoadGraph($"{folderpath}/{filename}.png");
            }
            //div>1のとき
            else
            {
                // One image is cut into div equal columns in a single row, so a 640-pixel-wide
                // image with div 4 gives four frames, each 160 pixels wide and the full height.
                graph_array = new int[div];

                //分割して読み込む用の1枚の画像を読み込む
                int graph = DX.LoadGraph($"{folderpath}/{filename}.png");

                //画像のサイズを取得
                int x, y;
                DX.GetGraphSize(graph, out x, out y);
                x /= div;

                //画像のハンドルの解放
                DX.DeleteGraph(graph);

                //div分を読み込む
                DX.LoadDivGraph($"{folderpath}/{filename}.png", div, div, 1, x, y, graph_array);
            }

            //画像のサイズを取得
            DX.GetGraphSizeF(graph_array[0], out width, out height);

            //当たり判定の初期化。
            this.detect_left = detect_left / 100f;
            // Width and height are still in pixels here and are scaled only further down. Top and
            // bottom are flipped to measure up from the image bottom, so a 200-pixel-tall image
            // with detect_top 40 gives (200-40)/100 = 1.6.
            this.detect_top = (height - detect_top) / 100f;
            // A right or bottom edge of zero or less means the full image width or the image
            // bottom.
            if (detect_right > 0) this.detect_right = (detect_right) / 100f;
            else this.detect_right = (width) / 100f;

            if (detect_bottom > 0) this.detect_bottom = (height - detect_bottom) / 100f;
            else this.detect_bottom = 0;

            //当たり判定
            size_detect = DX.VGet(this.detect_right - this.detect_left, this.detect_top - this.detect_bottom, 0);
            size_detect_half = DX.VScale(size_detect, 0.5f);

            // The corners are relative to the box's own bottom-left, in the order bottom-left,
            // bottom-right, top-left, top-right.
            pos_detect_array[0] = DX.VGet(0, 0, 0);
            pos_detect_array[1] = DX.VGet(size_detect.x, 0, 0);
            pos_detect_array[2] = DX.VGet(0, size_detect.y, 0);
            pos_detect_array[3] = DX.VGet(size_detect.x, size_detect.y, 0);

            //画像サイズ
            width = width / 100f;
            height = height / 100f;
            size.x = width;
            size.y = height;
            size_half = DX.VScale(size, 0.5f);

            //攻撃入力判定に使う半径
            detect_radius = DX.VSize(DX.VSub(pos_detect_array[3], pos_detect_array[0])) * 0.5f;

            //当たり判定をもとに相対座標を設定
            pos = DX.VGet(this.detect_left, this.detect_bottom, 0);
            // pos is the offset from the image origin to the box corner, and pos_center adds half
            // the box size to it.
            pos_center = DX.VAdd(pos, size_detect_half);

            // This offset is for a flipped image and is measured from the right edge, so a width
            // of 2.0 and detect_right of 1.5 give 0.5.
            pos_flip = DX.VGet(width - this.detect_right, this.detect_bottom, 0);

            //シャドー
            this.shadow_left = shadow_left / 100f;

            this.id_graph_frame_max = id_graph_frame_max;
            this.is_right = is_right;
        }

        /// <summary>
        /// 攻撃判定の初期化が含まれている画像で使う
        /// </summary>
        public void AddDetectAttack(float x0, float y0, float x1, float y1)
        {
            // Takes pixel edges with y counted down from the image top and orders the corners the
            // way pos_detect_array does.
            DX.VECTOR[] array = new DX.VECTOR[] {
                    DX.VGet( x0, y1, 0),DX.VGet(x1, y1, 0),
                    DX.VGet( x0, y0, 0),DX.VGet(x1, y0, 0)};


            for (int j = 0; j < array.Length; j++)
            {
                array[j] = DX.VScale(array[j], 0.01f);
                // After scaling, y is flipped against size.y, so when y1 is the lower edge in the
                // image the first two corners form the bottom pair. Each call adds one more box.
                array[j].y = size.y - array[j].y;
            }

            pos_detect_attack_list.Add(array);
        }
    }
}
