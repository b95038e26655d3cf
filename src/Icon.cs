/*
 * Holds a screen position, an item id and a GraphInfo, and Draw renders only the GraphInfo's first
 * frame at that position with transparency on, while id_item plays no part in drawing.
 */
using DxLibDLL;

namespace mirilio

{
    /// <summary>
    /// アイテムのアイコンを描画するクラス。
    /// </summary>
    internal class Icon
    {
        //現在表示中のアイテム
        public int id_item;

        //描画座標
        public DX.VECTOR pos;

        //画像情報の構造体
        private GraphInfo graphinfo;

        //生成関数。初期化
        public Icon(DX.VECTOR pos, GraphInfo graphinfo, int id_item)
        {
            this.pos = pos;
            this.graphinfo = graphinfo;
            this.id_item = id_item;
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void Draw()
        {
            DX.DrawGraphF(pos.x, pos.y, graphinfo.graph_array[0], 1);
        }
    }
}
