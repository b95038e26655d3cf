/*
 * End-to-end harness: each run copies the built Game.exe, DxLibDLL.dll and gamedata into a fresh
 * temporary folder, optionally writes a save there, starts the game under mono with a key script
 * on standard input and DXLIB_TRACE set, then parses the trace into Frame records and reads back
 * the save before deleting the folder. Tests query the frames by image-name prefix or sound name,
 * from a starting frame, to check that events happen in order. Save mirrors the binary save file
 * byte for byte, so its field order is what Write and Read share with the game.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(MaxParallelThreads = 6)]

namespace Game.Tests
{
    /// <summary>The save file, in SaveData's layout.</summary>
    public class Save
    {
        public bool Cleared;
        public int Stage;
        public float X, Y, Z, Help;
        public int GameOvers;
        public long Frames;
        public float Life, LifeMax, Yubi;

        /// <summary>
        /// Field order and types fix the layout: with BinaryWriter's little-endian encoding the
        /// file is 1 + 4 + 4×4 + 4 + 8 + 3×4 = 45 bytes, and Read must consume them in the same
        /// order.
        /// </summary>
        public void Write(string path)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Cleared); w.Write(Stage); w.Write(X); w.Write(Y); w.Write(Z); w.Write(Help);
                w.Write(GameOvers); w.Write(Frames); w.Write(Life); w.Write(LifeMax); w.Write(Yubi);
            }
        }

        public static Save Read(string path)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
            {
                return new Save
                {
                    Cleared = r.ReadBoolean(), Stage = r.ReadInt32(), X = r.ReadSingle(), Y = r.ReadSingle(), Z = r.ReadSingle(),
                    Help = r.ReadSingle(), GameOvers = r.ReadInt32(), Frames = r.ReadInt64(),
                    Life = r.ReadSingle(), LifeMax = r.ReadSingle(), Yubi = r.ReadSingle()
                };
            }
        }
    }

    /// <summary>One line of the stand-in's trace: what a frame drew and which sounds it started.</summary>
    public class Frame
    {
        public int Number;
        public string[] Images;
        public string[] Sounds;

        /// <summary>
        /// Matches by prefix, so "korosan_run" finds every frame of that animation whatever the
        /// suffix.
        /// </summary>
        public bool Drew(string prefix) => Images.Any(i => i.StartsWith(prefix));
    }

    /// <summary>
    /// Runs the built game the way its users run it: mono Game.exe in a fresh copy of the game
    /// folder, a key script from keys/ on standard input, DXLIB_TRACE pointing at a trace file.
    /// A script line "repeat N: a; b" stands for the lines a and b, N times.
    /// </summary>
    public class GameRun
    {
        /// <summary>
        /// Trimming the trailing separator lets the copy loop cut Built.Length + 1 characters to
        /// get paths relative to the build folder.
        /// </summary>
        static readonly string Built = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        /// <summary>
        /// Shared by runs on parallel test threads, so it is used only under a lock.
        /// </summary>
        static readonly Random Names = new Random();

        public readonly string Folder;
        public List<Frame> Frames = new List<Frame>();
        public int ExitCode;

        public Save Saved;

        string SavePath => Path.Combine(Folder, "savedata", "save.dat");

        GameRun()
        {
            // Letters only: LoadMap and SaveData look for 000 to 004 anywhere in the path.
            string name;
            lock (Names) name = new string(Enumerable.Range(0, 10).Select(_ => (char)('a' + Names.Next(26))).ToArray());
            Folder = Path.Combine(Path.GetTempPath(), "mirilio-" + name);
            Directory.CreateDirectory(Path.Combine(Folder, "savedata"));
            foreach (string file in new[] { "Game.exe", "Game.exe.config", "DxLibDLL.dll" })
                File.Copy(Path.Combine(Built, file), Path.Combine(Folder, file));
            foreach (string file in Directory.GetFiles(Path.Combine(Built, "gamedata"), "*", SearchOption.AllDirectories))
            {
                // For a file Built/gamedata/a/b.png this gives Folder/gamedata/a/b.png, keeping
                // the tree.
                string target = Path.Combine(Folder, file.Substring(Built.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>
        /// Drops everything after '#', skips blank lines and expands repeats: "repeat 2: 5
        /// KEY_INPUT_Z; 3" becomes the lines "5 KEY_INPUT_Z", "3", "5 KEY_INPUT_Z", "3";
        /// Substring(7) skips "repeat " to read the count.
        /// </summary>
        static string Script(string keys)
        {
            StringBuilder script = new StringBuilder();
            foreach (string raw in File.ReadAllLines(Path.Combine(Built, "keys", keys)))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.StartsWith("repeat "))
                {
                    string[] head = line.Split(new[] { ':' }, 2);
                    for (int i = int.Parse(head[0].Substring(7)); i > 0; i--)
                        foreach (string step in head[1].Split(';')) script.Append(step.Trim()).Append('\n');
                }
                else if (line.Length > 0)
                {
                    script.Append(line).Append('\n');
                }
            }
            return script.ToString();
        }

        /// <summary>Plays the script; whileRunning, if given, runs beside the game (it answers dialogs).</summary>
        public static GameRun Play(string keys, Save save = null, Action<Process> whileRunning = null)
        {
            GameRun run = new GameRun();
            // The save is written before the game starts so it exists from the first frame; with
            // no save, savedata stays empty.
            save?.Write(run.SavePath);
            string trace = Path.Combine(run.Folder, "trace.txt");
            ProcessStartInfo start = new ProcessStartInfo("mono", "Game.exe")
            {
                WorkingDirectory = run.Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["DXLIB_TRACE"] = trace;
            using (Process game = Process.Start(start))
            {
                // Both output pipes are drained asynchronously so a game writing a lot cannot
                // block on a full pipe; stderr is kept for the failure message.
                var stderr = game.StandardError.ReadToEndAsync();
                game.StandardOutput.ReadToEndAsync();
                // The script is written on another task so whileRunning can act at the same time;
                // closing standard input makes DX.ProcessMessage return -1 after the last line,
                // which ends the game.
                var feed = System.Threading.Tasks.Task.Run(() =>
                {
                    try { game.StandardInput.Write(Script(keys)); game.StandardInput.Close(); }
                    catch (IOException) { } // the game ended before reading all of it
                });
                whileRunning?.Invoke(game);
                // Fifteen minutes at most; a hung game is killed and the test fails with the
                // script's name.
                if (!game.WaitForExit(15 * 60 * 1000))
                {
                    game.Kill();
                    throw new TimeoutException("the game did not end: " + keys);
                }
                // The untimed wait also lets the asynchronous reads of the redirected output
                // finish, which the timed overload does not wait for.
                game.WaitForExit();
                run.ExitCode = game.ExitCode;
                Assert.True(run.ExitCode == 0, "the game failed: " + stderr.Result);
            }
            // Each trace line reads "<frame> <images> | <sounds>": "12 a.png b.png | jump0.wav"
            // gives Number 12, Images a.png and b.png, Sounds jump0.wav.
            foreach (string line in File.ReadAllLines(trace))
            {
                string[] halves = line.Split(new[] { " | " }, StringSplitOptions.None);
                string[] images = halves[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                run.Frames.Add(new Frame
                {
                    Number = int.Parse(images[0]),
                    Images = images.Skip(1).ToArray(),
                    Sounds = halves[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                });
            }
            if (File.Exists(run.SavePath)) run.Saved = Save.Read(run.SavePath);
            // The save is read before the folder is deleted; Saved stays null when the game wrote
            // none.
            Directory.Delete(run.Folder, true);
            return run;
        }

        /// <summary>The first frame at or after from that draws an image starting with prefix, or -1.</summary>
        public int FirstDrawing(string prefix, int from = 0) => Frames.FirstOrDefault(f => f.Number >= from && f.Drew(prefix))?.Number ?? -1;

        /// <summary>The first frame at or after from that starts the sound, or -1.</summary>
        public int FirstSound(string sound, int from = 0) => Frames.FirstOrDefault(f => f.Number >= from && f.Sounds.Contains(sound))?.Number ?? -1;

        /// <summary>
        /// Counts starts, not frames: two starts in one frame count twice.
        /// </summary>
        public int SoundCount(string sound) => Frames.Sum(f => f.Sounds.Count(s => s == sound));

        public Frame Last => Frames.Last();

        /// <summary>
        /// Fields not named keep their defaults: not cleared, Z 0 and a frame count of 0.
        /// </summary>
        public static Save Checkpoint(int stage, float x, float y, float life = 50, float yubi = 5, float help = 0, int gameovers = 0, float lifeMax = 50) =>
            new Save { Stage = stage, X = x, Y = y, Life = life, LifeMax = lifeMax, Yubi = yubi, Help = help, GameOvers = gameovers };
    }
}
