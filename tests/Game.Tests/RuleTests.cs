/*
 * xUnit tests for a game's rules: hit detection between charas, jump and bounce counters, damage
 * and invincibility timers, hit boxes taken from image sizes, and event boxes. Every test builds
 * its own charas through NewChara, imported statically from BlockTests, so tests share no state.
 * Within a test the asserts run in sequence: each one checks state left by the calls before it.
 */
using DxLibDLL;
using mirilio;
using Xunit;
using static Game.Tests.BlockTests;

namespace Game.Tests
{
    public class PolygonTests
    {
        [Fact]
        public void DetectNeedsMoreThanTheMarginOfOverlap()
        {
            Chara a = NewChara(0, 0);

            // Each pair of offsets brackets the hit threshold on one axis: 0.5 hits and 0.57
            // misses across, 1.4 hits and 1.47 misses down. A change to the overlap margin should
            // move one of these pairs.
            Assert.False(a.Detect(NewChara(0.57f, 0)));
            Assert.True(a.Detect(NewChara(0.5f, 0)));
            Assert.False(a.Detect(NewChara(0, 1.47f)));
            Assert.True(a.Detect(NewChara(0, 1.4f)));
        }

        [Fact]
        public void DetectSimpleHitsBoxesThatOverlapNearTheirEdges()
        {
            Chara item = NewChara(0, 0);

            // DetectSimple still hits at 0.55 across but not at 0.65, so its horizontal cutoff
            // lies between those offsets.
            Assert.True(item.DetectSimple(NewChara(0.55f, 0)));
            Assert.True(item.DetectSimple(NewChara(0, 1.4f)));
            Assert.False(item.DetectSimple(NewChara(0.65f, 0)));
        }
    }

    public class CharaTests
    {
        [Fact]
        public void JumpStartsAtOneOnTheGroundAndCountsUpToTheMaxInTheAir()
        {
            Chara chara = NewChara(0, 0);
            chara.is_ground = true;
            // A jump from the ground sets the counter to 1. Each jump in the air adds one until
            // jump_counter_max, which is 2 for these charas, so the third call leaves 2.
            chara.Jump();
            Assert.Equal(1, chara.jump_counter);

            chara.is_ground = false;
            chara.Jump();
            Assert.Equal(2, chara.jump_counter);
            chara.Jump();
            Assert.Equal(2, chara.jump_counter);

            Chara single = NewChara(0, 0);
            // With a max of 1, the jump in the air is refused and the counter stays at 1.
            single.jump_counter_max = 1;
            single.is_ground = true;
            single.Jump();
            single.is_ground = false;
            single.Jump();
            Assert.Equal(1, single.jump_counter);
        }

        [Fact]
        public void EachBounceIsWeakerUntilTheLastStopsTheItem()
        {
            Chara item = NewChara(0, 0);
            item.auto_speed.x = 0.04f;

            item.is_ground = true;
            // The first bounce takes horizontal speed from 0.04 to 0.03, sets jump_speed to 0.075
            // and starts bound_counter and jump_counter at 1.
            item.Bound();
            Assert.Equal(1, item.bound_counter);
            Assert.Equal(0.03f, item.auto_speed.x, 5);
            Assert.Equal(0.075f, item.jump_speed, 5);
            Assert.Equal(1, item.jump_counter);

            for (int i = 0; i < 3; i++) item.Bound();
            Assert.Equal(4, item.bound_counter);
            item.auto_speed.x = 0.01f;
            // The fifth Bound leaves horizontal speed at 0 instead of scaling it down.
            item.Bound();
            Assert.Equal(0, item.auto_speed.x);
        }

        [Fact]
        public void DamageWithKnockBackPushesAwayAndAKillingBlowFarther()
        {
            Chara chara = NewChara(0, 0);
            chara.life_max = 10;
            // The attacker stands at x 1, right of the victim, so the push is negative, -0.025.
            // Life goes from 10 to 6, and the damage frames run for the whole animation.
            chara.Damage(NewChara(1, 0), 4, true);

            Assert.Equal(6, chara.life);
            Assert.True(chara.is_damaged);
            Assert.Equal(chara.graph_info.frame_total, chara.damage_frame);
            Assert.Equal(-0.025f, chara.auto_speed.x, 5);
            Assert.Equal(chara.jump_counter_max + 1, chara.jump_counter);

            // A hit during the knock-back is ignored.
            chara.Damage(NewChara(1, 0), 4, true);
            Assert.Equal(6, chara.life);

            Chara killed = NewChara(1, 0);
            killed.life_max = 2;
            // Here the attacker is on the left, so the push is positive. A killing blow pushes 1.5
            // times as far (0.0375), and life stops at 0 rather than 2 - 5.
            killed.Damage(NewChara(0, 0), 5, true);
            Assert.Equal(0, killed.life);
            Assert.Equal(0.0375f, killed.auto_speed.x, 5);
        }

        [Fact]
        public void DamageWithoutKnockBackLeavesNoDamageFrames()
        {
            // The path the player takes squatting or as hosokoro: life goes, control stays.
            Chara chara = NewChara(0, 0);
            chara.life_max = 10;
            // Without knock-back, only life drops, from 10 to 5.
            chara.Damage(NewChara(1, 0), 5, false);

            Assert.Equal(5, chara.life);
            Assert.Equal(0, chara.damage_frame);
            Assert.Equal(0, chara.auto_speed.x);
            Assert.True(chara.IsAllowAction);
        }

        [Fact]
        public void MutekiLastsOneHundredTwentyFramesAndIsNotRestartedWhileRunning()
        {
            Chara chara = NewChara(0, 0);
            chara.Muteki();
            Assert.Equal(120, chara.muteki_frame);

            chara.Run();
            // Muteki does not restart a running timer, so it stays at 119 after one Run.
            chara.Muteki();
            Assert.Equal(119, chara.muteki_frame);
            Assert.Equal(0.5f, chara.alpha_rate, 1);
        }

        [Fact]
        public void RunCountsDownOneTimerAFrameDamageFirstAndThePlayerGetsMutekiAfter()
        {
            Chara player = NewChara(0, 0);
            player.is_enemy = false;
            player.damage_frame_max = 2;
            player.damage_frame = 2;
            player.attack_frame = 5;
            player.guard_frame = 5;

            // Run counts down only damage_frame while it is running, and attack_frame waits at 5.
            player.Run();
            Assert.Equal(1, player.damage_frame);
            Assert.Equal(5, player.attack_frame);

            player.Run();
            Assert.Equal(0, player.damage_frame);
            // When damage_frame reaches 0 on a chara that is not an enemy, 120 muteki frames
            // begin.
            Assert.Equal(120, player.muteki_frame);

            player.Run();
            // After that, attack_frame counts down first, and guard_frame stays at 5.
            Assert.Equal(4, player.attack_frame);
            Assert.Equal(5, player.guard_frame);
        }
    }

    public class GraphInfoTests
    {
        [Fact]
        public void HitBoxAndAnchorsComeFromTheImageSize()
        {
            // 60x150 image, hit box from 10 to 40 across and from 20 below the top down to the bottom.
            GraphInfo info = Sheet(10, 20, 40, 0);

            // Pixels are divided by 100: 60 wide gives 0.6, and the box is 40 - 10 = 30 px wide
            // and 150 - 20 = 130 px tall. The flipped x is (60 - 40) / 100, and the centre sits
            // half of 1.3 above pos.
            Assert.Equal(0.6f, info.width, 5);
            Assert.Equal(1.5f, info.height, 5);
            Assert.Equal(0.3f, info.size_detect.x, 5);
            Assert.Equal(1.3f, info.size_detect.y, 5);
            Assert.Equal(0.1f, info.pos.x, 5);
            Assert.Equal(0.2f, info.pos_flip.x, 5);
            Assert.Equal(0.65f, info.pos_center.y - info.pos.y, 5);

            // Attack boxes count y down from the top: 30..60 px becomes 0.9..1.2 above the bottom.
            info.AddDetectAttack(10, 30, 50, 60);
            DX.VECTOR[] box = info.pos_detect_attack_list[0];
            // A y of 60 px becomes (150 - 60) / 100 = 0.9 at corner 0, a y of 30 px becomes 1.2 at
            // corner 2, and corner 1 takes x 50 px as 0.5.
            Assert.Equal(0.9f, box[0].y, 5);
            Assert.Equal(1.2f, box[2].y, 5);
            Assert.Equal(0.5f, box[1].x, 5);
        }
    }

    public class EventProcessTests
    {
        [Fact]
        public void FiresOnlyWhenTheCharaOverlapsTheBoxStrictly()
        {
            // Box from x 2 to 4; the chara's centre is 0.3 right of x and its half width 0.3.
            EventProcess near = new EventProcess(DX.VGet(2, 0, 0), DX.VGet(2, 2, 1), 1);
            // The chara's left edge at 3.99 lies inside the box, which ends at x 4, so the event
            // fires.
            near.Detect(NewChara(3.99f, 0));
            Assert.True(near.is_active);

            EventProcess far = new EventProcess(DX.VGet(2, 0, 0), DX.VGet(2, 2, 1), 1);
            far.Detect(NewChara(4.01f, 0));
            // Left edge 4.01 is past the box. At y 2.8 the chara lies above the box top at 2, so
            // neither call fires the event.
            far.Detect(NewChara(3, 2.8f));
            Assert.False(far.is_active);
        }
    }
}
