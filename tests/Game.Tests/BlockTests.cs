using System;
using System.IO;
using DxLibDLL;
using mirilio;
using Xunit;

namespace Game.Tests
{
    public class BlockTests
    {
        static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        // A 60x150 blank sheet: 0.6 wide and 1.5 tall in world units.
        internal static GraphInfo Sheet() => new GraphInfo(0, Data, "chara", 0, 0, 0, 0, 0, 1, 1, true, 1);

        internal static Chara NewChara(float x, float y)
        {
            Chara.shadow_graphinfo = Sheet();
            GraphInfo sheet = Sheet();
            return new Chara(DX.VGet(x, y, 0), sheet.size, sheet, false);
        }

        internal static Block NewBlock(float x, float y, float w, float h, Definition.IdSlope slope, params Definition.IdSurface[] faces)
        {
            bool[] allow = new bool[6];
            foreach (Definition.IdSurface face in faces) allow[(int)face] = true;
            GraphInfo[] graphs = new GraphInfo[faces.Length];
            for (int i = 0; i < graphs.Length; i++) graphs[i] = Sheet();
            return new Block(DX.VGet(x, y, 0), DX.VGet(w, h, 1), allow, slope, graphs);
        }

        [Fact]
        public void CharaFallingOntoFlatBlockLandsOnItsTop()
        {
            Block floor = NewBlock(-5, -1, 10, 1, Definition.IdSlope.flat, Definition.IdSurface.front, Definition.IdSurface.top);
            Chara chara = NewChara(0, -0.3f);

            Assert.True(floor.Detect(chara));

            Assert.Equal(0, chara.y, 3);
            Assert.True(chara.is_ground);
        }
    }
}
