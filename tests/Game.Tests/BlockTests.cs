/*
 * Unit tests of Block.Detect against a Chara, run in-process: the helpers build a 0.6 by 1.5
 * character and a block open on chosen faces, and each test checks where Detect leaves the
 * character's position and which contact flags it sets.
 */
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
        internal static GraphInfo Sheet(float left = 0, float top = 0, float right = 0, float bottom = 0) =>
            new GraphInfo(0, Data, "chara", left, top, right, bottom, 0, 1, 1, true, 1);

        /// <summary>
        /// Chara.shadow_graphinfo is a static shared by every Chara, so the helper sets it before
        /// each construction; the character takes its size from the sheet.
        /// </summary>
        internal static Chara NewChara(float x, float y)
        {
            Chara.shadow_graphinfo = Sheet();
            GraphInfo sheet = Sheet();
            return new Chara(DX.VGet(x, y, 0), sheet.size, sheet, false);
        }

        internal static Block NewBlock(float x, float y, float w, float h, Definition.IdSlope slope, params Definition.IdSurface[] faces)
        {
            // allow holds one flag per IdSurface value, six in all, set for each named face;
            // graphs gets one sheet per named face, in the order given.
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

            // The floor spans y -1 to 0, so feet 0.3 below its top are lifted to y 0.
            Assert.Equal(0, chara.y, 3);
            Assert.True(chara.is_ground);
        }

        [Fact]
        public void FeetMoreThanHalfAUnitBelowTheTopDoNotLand()
        {
            Block floor = NewBlock(-5, -1, 10, 1, Definition.IdSlope.flat, Definition.IdSurface.front, Definition.IdSurface.top);
            Chara chara = NewChara(0, -0.6f);

            // Feet at -0.6 are more than half a unit under the top at 0, so Detect reports no
            // contact and leaves the position and is_ground as they were.
            Assert.False(floor.Detect(chara));
            Assert.Equal(-0.6f, chara.y, 3);
            Assert.False(chara.is_ground);
        }

        [Fact]
        public void SlopesHoldTheFeetAtTheirHeightUnderTheBottomCentre()
        {
            // The bottom centre is 0.3 right of x: at 0.5 into a 2-wide, 1-tall slope.
            Block up = NewBlock(0, 0, 2, 1, Definition.IdSlope.up, Definition.IdSurface.front, Definition.IdSurface.top);
            Chara onUp = NewChara(0.2f, 0.1f);
            // 0.5 into a 2-wide slope of height 1 is 0.25 up on the rising face; the falling one
            // gives 1 - 0.25 = 0.75.
            Assert.True(up.Detect(onUp));
            Assert.Equal(0.25f, onUp.y, 3);

            Block down = NewBlock(0, 0, 2, 1, Definition.IdSlope.down, Definition.IdSurface.front, Definition.IdSurface.top);
            Chara onDown = NewChara(0.2f, 0.5f);
            Assert.True(down.Detect(onDown));
            Assert.Equal(0.75f, onDown.y, 3);
            Assert.True(onUp.is_ground && onDown.is_ground);
        }

        [Fact]
        public void WallsPushBackAndCeilingsStopTheHead()
        {
            Block wall = NewBlock(5, 0, 1, 2, Definition.IdSlope.flat, Definition.IdSurface.front, Definition.IdSurface.left, Definition.IdSurface.right);
            Chara fromLeft = NewChara(4.6f, 0);
            Assert.True(wall.Detect(fromLeft));
            // The wall spans x 5 to 6: a 0.6-wide character at 4.6 reaches 5.2 and is pushed to
            // 4.4, so its right edge sits at 5; one at 5.8 is pushed right to 6.
            Assert.Equal(4.4f, fromLeft.x, 3);
            Assert.True(fromLeft.is_wall);

            Chara fromRight = NewChara(5.8f, 0);
            Assert.True(wall.Detect(fromRight));
            Assert.Equal(6, fromRight.x, 3);

            Block ceiling = NewBlock(-5, 2, 10, 1, Definition.IdSlope.flat, Definition.IdSurface.front, Definition.IdSurface.bottom);
            Chara head = NewChara(0, 0.7f);
            Assert.True(ceiling.Detect(head));
            Assert.True(head.is_head);
            // The ceiling's bottom is at y 2; a head at 0.7 + 1.5 = 2.2 is pushed down until the
            // character's y is 0.5.
            Assert.Equal(0.5f, head.y, 3);
        }
    }
}
