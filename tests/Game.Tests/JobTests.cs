/*
 * End-to-end jobs: each test plays a key script from keys/ through GameRun, mostly from a save
 * placed at a chosen stage and position, then checks the trace for the order of sounds and images
 * and the save the game left. Order is checked by chaining searches, each starting from the frame
 * the previous one found. Since a missing event gives -1, and a search from -1 covers every frame,
 * each chain ends by asserting that all its results are positive.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // One class a job, so that xunit runs the jobs side by side.

    public class StartJob
    {
        [Fact]
        public void LoadingScreenThenTitleMenuOverTheOpeningRoom()
        {
            // No save is written, so Saved must stay null unless the game itself creates one.
            GameRun run = GameRun.Play("wait.txt");

            int loading = run.FirstDrawing("master_0.png");
            int title = run.FirstDrawing("title.png");
            // Frame 0 is a flip made before the first ProcessMessage call, the only call that
            // advances DX's frame counter; the loading screen must appear there.
            Assert.InRange(loading, 0, 0);
            Assert.True(run.Frames.First(f => f.Drew("master_0.png")).Drew("moji_0.png"));
            Assert.True(title > loading);
            Frame last = run.Last;
            // After the script ends, the last flipped frame must still show the menu items over
            // the opening room.
            Assert.True(last.Drew("start.png") && last.Drew("continue.png") && last.Drew("exit.png") && last.Drew("korosan_stand"));
            Assert.True(run.FirstSound("op.wav") >= 0);
            Assert.Null(run.Saved);
        }
    }

    public class NewGameJob
    {
        [Fact]
        public void OpeningSceneFreeingTheKoronesukiOpensTheDoorAndLeavingSavesStageOne()
        {
            GameRun run = GameRun.Play("newgame.txt");

            // Each search starts at the frame the previous step found, so the steps must happen in
            // this order: menu decision, keyboard sound, knockout, first hint, freeing, door.
            int start = run.FirstSound("menu_decide.wav");
            int keyboard = run.FirstSound("keybord.wav", start);
            int darkened = run.FirstSound("knockout_koronesuki.wav", keyboard);
            int hint = run.FirstDrawing("shiji_0.png", darkened);
            int freed = run.FirstSound("change_koronesuki.wav", hint);
            int door = run.FirstSound("door.wav", freed);
            Assert.True(start > 0 && keyboard > 0 && darkened > 0 && hint > 0 && freed > 0 && door > 0);
            Assert.True(run.FirstDrawing("shiji_1.png", hint) > 0);
            int stageOne = run.FirstSound("action.wav", door);
            Assert.True(stageOne > 0);
            // Three yubi are picked up before stage 1 starts, matching the save's Yubi of 3.
            Assert.Equal(3, run.Frames.Count(f => f.Number < stageOne && f.Sounds.Contains("item_yubi.wav")));

            Save save = run.Saved;
            Assert.Equal(1, save.Stage);
            Assert.Equal(3, save.Yubi);
            Assert.Equal(1, save.Help);
            Assert.Equal(50, save.Life);
        }
    }

    public class ContinueJob
    {
        [Fact]
        public void ContinueResumesTheSavedStageWithItsLifeAndAmmo()
        {
            // Saved just left of stage 2's next line: the walk crosses it and stage 3 saves what was carried.
            GameRun run = GameRun.Play("continue.txt", GameRun.Checkpoint(2, 169.5f, 6, life: 30, lifeMax: 70, yubi: 7, help: 4, gameovers: 1));

            // Stage 2 draws wall_bi_k and stage 3 wall_bi_m in these runs, so the two searches
            // show the saved stage resumed and the walk reaching the next one; every carried value
            // must survive both loads and the stage 3 save.
            int resumed = run.FirstSound("menu_decide.wav");
            Assert.True(run.FirstDrawing("wall_bi_k.png", resumed) >= resumed);
            Assert.True(run.FirstDrawing("wall_bi_m.png", resumed) > resumed);
            Save save = run.Saved;
            Assert.Equal(3, save.Stage);
            Assert.Equal(30, save.Life);
            Assert.Equal(70, save.LifeMax);
            Assert.Equal(7, save.Yubi);
            Assert.Equal(4, save.Help);
            Assert.Equal(1, save.GameOvers);
        }

        [Fact]
        public void ContinueWithoutASaveIsRefused()
        {
            GameRun run = GameRun.Play("continue_nosave.txt");

            // Without a save file Continue plays the cancel sound, never the decide sound, and the
            // title menu stays up.
            Assert.True(run.FirstSound("menu_cancel.wav") > 0);
            Assert.Equal(-1, run.FirstSound("menu_decide.wav"));
            Assert.True(run.Last.Drew("title.png") && run.Last.Drew("start.png"));
            Assert.Null(run.Saved);
        }
    }

    public class PlayJob
    {
        [Fact]
        public void EveryMoveOnTheKeys()
        {
            // One yubi: the first throw draws korosan_bone0 and the bone itself, the next
            // korosan_bone1 with bone1.wav.
            GameRun run = GameRun.Play("play.txt", GameRun.Checkpoint(3, 31, 11, yubi: 1));

            // Each move is searched from the previous one, so the script must perform walk, jump,
            // double jump, the three combo hits, squat, throw, empty throw and guard in that
            // order.
            int walk = run.FirstDrawing("korosan_run");
            int jump = run.FirstSound("jump0.wav", walk);
            int doubleJump = run.FirstSound("jump1.wav", jump);
            int combo0 = run.FirstDrawing("korosan_attack0", doubleJump);
            int combo1 = run.FirstDrawing("korosan_attack1", combo0);
            int combo2 = run.FirstDrawing("korosan_attack2", combo1);
            int squat = run.FirstDrawing("korosan_squat1", combo2);
            int bone = run.FirstDrawing("korosan_bone0", squat);
            int empty = run.FirstDrawing("korosan_bone1", bone);
            int guard = run.FirstDrawing("korosan_tree", empty);
            int bow = run.FirstDrawing("korosan_ojigi", guard);
            Assert.True(walk > 0 && jump > 0 && doubleJump > 0 && combo0 > 0 && combo1 > 0 && combo2 > 0);
            Assert.True(squat > 0 && bone > 0 && empty > 0 && guard > 0);
            Assert.True(run.FirstDrawing("bone.png", bone) > 0);
            Assert.True(run.FirstSound("bone1.wav", empty) >= empty);
            Assert.True(run.FirstSound("guard.wav", guard) >= guard);
            // Walking would not reach the bow (event 31) in those frames; running does.
            Assert.True(bow > 0);
        }

        [Fact]
        public void OnAPad()
        {
            GameRun run = GameRun.Play("pad.txt", GameRun.Checkpoint(3, 31, 11));

            // The menu decision is made on the pad too, then the same walk, jump and attack
            // follow.
            int decide = run.FirstSound("menu_decide.wav");
            int walk = run.FirstDrawing("korosan_run", decide);
            int jump = run.FirstSound("jump0.wav", walk);
            int attack = run.FirstDrawing("korosan_attack0", jump);
            Assert.True(decide > 0 && walk > 0 && jump > 0 && attack > 0);
        }
    }

    public class EnemyJob
    {
        [Fact]
        public void DarkKoronesukiIsHitKnockedOutFreedAndDropsItsItems()
        {
            // The thrower at x 83 of stage 1 carries two yubi; the checkpoint at x 93 saves the count.
            GameRun run = GameRun.Play("bones.txt", GameRun.Checkpoint(1, 81.5f, 11, yubi: 5, help: 2));

            // hurt may share the hit's frame, and the freeing sound must come in the very frame of
            // the knockout.
            int hit = run.FirstSound("bone0.wav");
            int hurt = run.FirstDrawing("koronesuki_dark_4_a_damage", hit);
            int knockedOut = run.FirstSound("knockout_koronesuki.wav", hurt);
            Assert.True(hit > 0 && hurt >= hit && knockedOut > 0);
            Assert.Equal(knockedOut, run.FirstSound("change_koronesuki.wav", hit));
            Assert.True(run.FirstDrawing("koronesuki_0_a_stand", knockedOut) >= knockedOut);
            Assert.Equal(2, run.SoundCount("item_yubi.wav"));
            Save save = run.Saved;
            Assert.Equal(3, save.Help);
            // Throws are counted by suburi0.wav starts: with 3 throws the save must hold 5 - 3 + 2
            // = 4, and Help rises from 2 to 3.
            Assert.Equal(5 - run.SoundCount("suburi0.wav") + 2, save.Yubi);
        }
    }

    public class ItemJob
    {
        [Fact]
        public void YubiBotoruAndFoodFillAmmoAndLife()
        {
            // Stage 2: a yubi, a botoru and a poteto lie before the checkpoint at x 150.
            GameRun run = GameRun.Play("walk.txt", GameRun.Checkpoint(2, 144, 6, life: 30, yubi: 0));

            Assert.Equal(1, run.SoundCount("item_yubi.wav"));
            // Two item_food starts, the botoru and the poteto, raise life from 30 to 42; with the
            // single yubi pickup, ammo goes from 0 to 6.
            Assert.Equal(2, run.SoundCount("item_food.wav"));
            Save save = run.Saved;
            Assert.Equal(150, save.X);
            Assert.Equal(6, save.Yubi);
            Assert.Equal(30 + 12, save.Life);
        }

        [Fact]
        public void AYubiWhoseBoxJustTouchesThePlayersIsTaken()
        {
            // Standing still left of the yubi at x 145.5: the two boxes overlap by 0.05.
            GameRun run = GameRun.Play("stand.txt", GameRun.Checkpoint(2, 144.35f, 6, yubi: 0));

            Assert.Equal(1, run.SoundCount("item_yubi.wav"));
        }
    }

    public class GameOverJob
    {
        [Fact]
        public void HitsCostLifeAndEachGameOverReloadsTheCheckpointWithTheFreedCountOfTheStageStart()
        {
            // Stage 1 between two throwers; a bone frees the one at x 83, then they win twice.
            GameRun run = GameRun.Play("gameover.txt", GameRun.Checkpoint(1, 81.5f, 11, life: 20, lifeMax: 20, yubi: 9, help: 2));

            int hit = run.FirstSound("damage.wav");
            // The damage sprite may appear in the very frame of the damage sound.
            Assert.True(run.FirstDrawing("korosan_damage", hit) >= hit);
            int freed = run.FirstSound("change_koronesuki.wav");
            // over is searched after the freeing, and over2 after the reload's action.wav, so the
            // two game overs fall on either side of a checkpoint reload.
            int over = run.FirstSound("knockout.wav", freed);
            Assert.True(hit > 0 && freed > 0 && over > 0);
            Assert.True(run.FirstDrawing("gameover.png", over) >= over);
            int reload = run.FirstSound("action.wav", over);
            int over2 = run.FirstSound("knockout.wav", reload);
            Assert.True(reload > 0 && over2 > 0);

            Save save = run.Saved;
            Assert.Equal(1, save.Stage);
            Assert.Equal(81.5f, save.X);
            Assert.Equal(2, save.GameOvers);
            // LifeMax starts at 20 and the test expects it 20 higher after each of the two game
            // overs, with Life refilled to it.
            Assert.Equal(20 + 20 + 20, save.LifeMax);
            Assert.Equal(save.LifeMax, save.Life);
            // Help stays 2 though one thrower was freed: each reload restores the freed count the
            // stage began with.
            Assert.Equal(2, save.Help);
        }
    }

    public class CheckpointJob
    {
        [Fact]
        public void CheckpointSavesTheRestartPointAndTheNextLineLoadsAndSavesTheNextStage()
        {
            // From 147.5 the walk passes the checkpoint at x 150, which is what the save holds.
            GameRun checkpoint = GameRun.Play("walk.txt", GameRun.Checkpoint(2, 147.5f, 6));
            Assert.Equal(2, checkpoint.Saved.Stage);
            Assert.Equal(150, checkpoint.Saved.X);

            // Past stage 1's boss event, right of its arena: the next line at x 118 loads stage 2.
            GameRun next = GameRun.Play("walk.txt", GameRun.Checkpoint(1, 112, 11));
            Assert.True(next.FirstDrawing("wall_bi_k.png") > 0);
            // The next line loads stage 2 and saves it at its start, x 121, y 6, the position
            // HintJob uses for stage 2.
            Assert.Equal(2, next.Saved.Stage);
            Assert.Equal(121, next.Saved.X);
            Assert.Equal(6, next.Saved.Y);
        }
    }

    public class BossOneJob
    {
        /// <summary>The boss fight's music, the win, then the drop taken with its hint; returns the pickup frame.</summary>
        internal static int WonAndDropTaken(GameRun run, string hint)
        {
            // Music first, then action.wav for the win, then item_get.wav for the drop; the hint
            // image may share the pickup frame. BossTwoJob uses this too.
            int battle = run.FirstSound("battle.wav");
            int won = run.FirstSound("action.wav", battle);
            int drop = run.FirstSound("item_get.wav", won);
            Assert.True(battle > 0 && won > 0 && drop > 0);
            Assert.True(run.FirstDrawing(hint, drop) >= drop);
            return drop;
        }

        [Fact]
        public void Event10FightThenTheBananaGivesDoubleJumpAndStageTwoSaves()
        {
            GameRun run = GameRun.Play("boss1.txt", GameRun.Checkpoint(1, 93, 11, yubi: 40));

            int banana = WonAndDropTaken(run, "shiji_5.png");
            // jump1.wav, the double jump's sound, must be heard after the banana is taken.
            Assert.True(run.FirstSound("jump1.wav", banana) > 0);
            Assert.Equal(2, run.Saved.Stage);
        }
    }

    public class BossTwoJob
    {
        [Fact]
        public void Event20FightTheTreeAndTheGuardDemonstrationThenStageThree()
        {
            GameRun run = GameRun.Play("boss2.txt", GameRun.Checkpoint(2, 150, 6, yubi: 40));

            int tree = BossOneJob.WonAndDropTaken(run, "shiji_6.png");
            // After the tree, the guard sprite korosan_tree shows, and stage 3's wall_bi_m
            // follows.
            Assert.True(run.FirstDrawing("korosan_tree", tree) > 0);
            Assert.True(run.FirstDrawing("wall_bi_m.png", tree) > 0);
            Assert.Equal(3, run.Saved.Stage);
        }
    }

    public class BossThreeJob
    {
        [Fact]
        public void Event30FightTheBossLeavesThroughTheWindowAndEvent31BowsIntoStageFour()
        {
            GameRun run = GameRun.Play("boss3.txt", GameRun.Checkpoint(3, 14, 11, yubi: 99));

            int battle = run.FirstSound("battle.wav");
            // glass.wav marks the boss leaving through the window; the bow and stage 4's wall_bi_t
            // come after it.
            int glass = run.FirstSound("glass.wav", battle);
            int bow = run.FirstDrawing("korosan_ojigi", glass);
            Assert.True(battle > 0 && glass > 0 && bow > 0);
            Assert.True(run.FirstDrawing("wall_bi_t.png", bow) > 0);
            Assert.Equal(4, run.Saved.Stage);
        }
    }

    public class FinalJob
    {
        [Fact]
        public void Event40TheGorouTramplesTheHosoinuBringsTheGakkiTheKedamaWinsAndTheClearScreenFollows()
        {
            GameRun run = GameRun.Play("final.txt", GameRun.Checkpoint(4, 56, 0, gameovers: 2, help: 5));

            // Two game overs in the save: the clear screen must show clear_0 and not clear_1, the
            // reverse of ClearJob, which starts with none.
            int gakki = run.FirstSound("gakki0.wav");
            int change = run.FirstDrawing("gorou_", gakki);
            int runner = run.FirstDrawing("hosoinu_run", change);
            int trampled = run.FirstSound("change_koronesuki.wav", runner);
            int big = run.FirstSound("item_get.wav", trampled);
            int kedama = run.FirstDrawing("kedama_", big);
            int cleared = run.FirstDrawing("clear_", kedama);
            Assert.True(gakki > 0 && change > 0 && runner > 0 && trampled > 0 && big > 0 && kedama > 0 && cleared > 0);
            Assert.Equal(2, run.SoundCount("change_koronesuki.wav"));
            Frame last = run.Last;
            Assert.True(last.Drew("clear_0.png") && !last.Drew("clear_1.png"));
            Assert.True(run.FirstDrawing("shiji_7.png", cleared) >= cleared);
        }
    }

    public class ClearJob
    {
        [Fact]
        public void ClearScreenWithoutGameOversShowsItsImagesAndDigits()
        {
            // Same script from a save with no game overs, so the last frame holds clear_1 and the
            // clear screen's images and digits.
            GameRun run = GameRun.Play("final.txt", GameRun.Checkpoint(4, 56, 0));

            Frame last = run.Last;
            Assert.True(last.Drew("clear_1.png") && !last.Drew("clear_0.png"));
            Assert.True(last.Drew("clear_help.png") && last.Drew("clear_continue.png") && last.Drew("clear_time.png"));
            Assert.True(last.Drew("clear_num.png"));
            Assert.True(last.Drew("chat_end.png"));
        }
    }

    public class HintJob
    {
        [Fact]
        public void Events11And12And21ShowTheirHints()
        {
            // Stage 1 from x 72.5 over the hill: hint 11 lies above its top, hint 12 beyond it, and the
            // walk down the far slope stays on the ground (no landing sound).
            GameRun stage1 = GameRun.Play("hints.txt", GameRun.Checkpoint(1, 72.5f, 11));
            int hint11 = stage1.FirstDrawing("shiji_2.png");
            int hint12 = stage1.FirstDrawing("shiji_3.png", hint11);
            Assert.True(hint11 > 0 && hint12 > hint11);
            // The landing search starts 70 frames after the menu decision; any ground0.wav from
            // then on must come after hint 12, so none is heard on the way down the slope.
            int landing = stage1.FirstSound("ground0.wav", stage1.FirstSound("menu_decide.wav") + 70);
            Assert.True(landing == -1 || landing > hint12);

            // The same script from stage 2's start shows hint 21.
            GameRun stage2 = GameRun.Play("hints.txt", GameRun.Checkpoint(2, 121, 6));
            Assert.True(stage2.FirstDrawing("shiji_4.png") > 0);
        }
    }

    public class PauseJob
    {
        [Fact]
        public void EscPausesAndGoesOnAndBackToTitleReturnsToTheTitleMenu()
        {
            GameRun run = GameRun.Play("pause.txt", GameRun.Checkpoint(1, 61, 11));

            int resumed = run.FirstSound("menu_decide.wav");
            int paused = run.FirstDrawing("pause_0.png", resumed);
            // The pause frame draws both pause images.
            Assert.True(paused > 0 && run.Frames.First(f => f.Number == paused).Drew("pause_1.png"));
            // A second menu decision at or after the pause is the choice to go on.
            Assert.True(run.FirstSound("menu_decide.wav", resumed + 1) >= paused);
            // The first frame more than 40 after the pause without pause_0 marks play resumed; the
            // next pause must come later and lead to op.wav and the title.
            int playing = run.Frames.First(f => f.Number > paused + 40 && !f.Drew("pause_0.png")).Number;
            int pausedAgain = run.FirstDrawing("pause_0.png", playing);
            Assert.True(pausedAgain > playing);
            int title = run.FirstSound("op.wav", pausedAgain);
            Assert.True(title > pausedAgain);
            Assert.True(run.Last.Drew("title.png") && run.Last.Drew("start.png") && run.Last.Drew("ie_tobira.png"));
        }
    }

    public class ExitJob
    {
        /// <summary>
        /// Runs xdotool, which needs an X display, and returns its trimmed standard output.
        /// </summary>
        static string Xdotool(string args)
        {
            using (Process x = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = x.StandardOutput.ReadToEnd();
                x.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// --sync waits until a visible window matches either title, so this blocks until the
        /// dialog opens; the first window id found is used.
        /// </summary>
        static string Dialog() => Xdotool("search --sync --onlyvisible --name \"GOGO|ころさん\"").Split('\n')[0];

        [Fact]
        public void ExitAndTheCloseButtonAskFirstNoGoesOnYesEnds()
        {
            // Answers the first dialog with n, waits until no matching window is visible, then
            // answers the second with Return.
            GameRun run = GameRun.Play("exit.txt", whileRunning: game =>
            {
                Xdotool("key --window " + Dialog() + " n");
                while (Xdotool("search --onlyvisible --name \"GOGO|ころさん\"").Length > 0) Thread.Sleep(100);
                Xdotool("key --window " + Dialog() + " Return");
            });

            // No: the game went on to the close button 60 frames later. Yes: it ended there, not 300 frames later.
            Assert.True(run.Last.Number >= 160 && run.Last.Number < 200);
            Assert.True(run.Last.Drew("title.png"));
        }
    }

    public class BlockJob
    {
        [Fact]
        public void TheLiftCarriesThePlayerUpToTheLedgeAndTheSwingingBlockSideways()
        {
            // Standing on the lift at x 86 of stage 1; the ledge beside its top holds a checkpoint.
            GameRun lift = GameRun.Play("lift.txt", GameRun.Checkpoint(1, 86.2f, 11.5f));
            // The lift takes the player up from y 11.5 to the ledge, where the checkpoint at x
            // 89.5 saves y 14.8.
            Assert.Equal(89.5f, lift.Saved.X);
            Assert.Equal(14.8f, lift.Saved.Y, 3);

            // Standing on the swinging block at x 90: it carries the player into the checkpoint at x 93.
            GameRun swing = GameRun.Play("stand.txt", GameRun.Checkpoint(1, 90.2f, 11.5f));
            // The swinging block carries the player from x 90.2 to the checkpoint at 93.
            Assert.Equal(93, swing.Saved.X);
        }
    }
}
