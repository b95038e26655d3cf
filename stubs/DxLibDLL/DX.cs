// Stand-in for the DX Library (DxLibDLL), a native Windows game and rendering library that no
// registry serves. Only the members the game calls, written from how it calls them: real vector
// and camera maths, text files, image sizes from PNG headers, sound state, keys and pad from a
// script on standard input, and a trace of what each frame draws and plays. It draws nothing.
//
// Key script, one line per step: "<frames> [NAME ...]", NAME a KEY_INPUT_ or PAD_INPUT_ constant
// below, or CLOSE for the window's close button; the keys are held for that many frames. When
// standard input ends, ProcessMessage returns -1 as for a closed window.
// Trace: when DXLIB_TRACE names a file, each ScreenFlip appends
// "<frame> <images drawn since the last flip> | <sounds started since then>" (file names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DxLibDLL
{
    public static class DX
    {
        public struct VECTOR
        {
            public float x, y, z;
        }

        public struct COLOR_U8
        {
            public byte b, g, r, a;
        }

        public struct VERTEX3D
        {
            public VECTOR pos;
            public VECTOR norm;
            public COLOR_U8 dif;
            public float u, v;
        }

        public struct MATRIX
        {
            public float[,] m;
        }

        public const int TRUE = 1;
        public const int FALSE = 0;
        public const int DX_SCREEN_BACK = -2;
        public const int DX_INPUT_PAD1 = 1;
        public const int DX_PLAYTYPE_BACK = 1;
        public const int DX_PLAYTYPE_LOOP = 3;
        public const int DX_BLENDMODE_ALPHA = 1;
        public const int DX_GRAPH_FILTER_MONO = 0;
        public const int DX_DRAWMODE_BILINEAR = 1;

        public const int KEY_INPUT_ESCAPE = 0x01;
        public const int KEY_INPUT_E = 0x12;
        public const int KEY_INPUT_R = 0x13;
        public const int KEY_INPUT_LSHIFT = 0x2A;
        public const int KEY_INPUT_Z = 0x2C;
        public const int KEY_INPUT_X = 0x2D;
        public const int KEY_INPUT_C = 0x2E;
        public const int KEY_INPUT_RSHIFT = 0x36;
        public const int KEY_INPUT_SPACE = 0x39;
        public const int KEY_INPUT_UP = 0xC8;
        public const int KEY_INPUT_LEFT = 0xCB;
        public const int KEY_INPUT_RIGHT = 0xCD;
        public const int KEY_INPUT_DOWN = 0xD0;

        public const int PAD_INPUT_DOWN = 0x1;
        public const int PAD_INPUT_LEFT = 0x2;
        public const int PAD_INPUT_RIGHT = 0x4;
        public const int PAD_INPUT_UP = 0x8;
        public const int PAD_INPUT_1 = 0x10;
        public const int PAD_INPUT_2 = 0x20;
        public const int PAD_INPUT_3 = 0x40;
        public const int PAD_INPUT_4 = 0x80;
        public const int PAD_INPUT_6 = 0x200;
        public const int PAD_INPUT_8 = 0x800;

        // Vector maths
        public static VECTOR VGet(float x, float y, float z) => new VECTOR { x = x, y = y, z = z };
        public static VECTOR VAdd(VECTOR a, VECTOR b) => VGet(a.x + b.x, a.y + b.y, a.z + b.z);
        public static VECTOR VSub(VECTOR a, VECTOR b) => VGet(a.x - b.x, a.y - b.y, a.z - b.z);
        public static VECTOR VScale(VECTOR a, float s) => VGet(a.x * s, a.y * s, a.z * s);
        public static float VSize(VECTOR a) => (float)Math.Sqrt(Dot(a, a));
        static float Dot(VECTOR a, VECTOR b) => a.x * b.x + a.y * b.y + a.z * b.z;
        static VECTOR Cross(VECTOR a, VECTOR b) => VGet(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        static VECTOR Norm(VECTOR a) => VScale(a, 1.0f / VSize(a));

        /// <summary>Rotation by angle radians about axis, for row vectors (v * M).</summary>
        public static MATRIX MGetRotAxis(VECTOR axis, float angle)
        {
            VECTOR n = Norm(axis);
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
            var m = new float[4, 4];
            m[0, 0] = t * n.x * n.x + c; m[1, 0] = t * n.x * n.y - s * n.z; m[2, 0] = t * n.x * n.z + s * n.y;
            m[0, 1] = t * n.x * n.y + s * n.z; m[1, 1] = t * n.y * n.y + c; m[2, 1] = t * n.y * n.z - s * n.x;
            m[0, 2] = t * n.x * n.z - s * n.y; m[1, 2] = t * n.y * n.z + s * n.x; m[2, 2] = t * n.z * n.z + c;
            m[3, 3] = 1;
            return new MATRIX { m = m };
        }

        public static VECTOR VTransform(VECTOR v, MATRIX mat)
        {
            float[,] m = mat.m;
            return VGet(v.x * m[0, 0] + v.y * m[1, 0] + v.z * m[2, 0] + m[3, 0],
                        v.x * m[0, 1] + v.y * m[1, 1] + v.z * m[2, 1] + m[3, 1],
                        v.x * m[0, 2] + v.y * m[1, 2] + v.z * m[2, 2] + m[3, 2]);
        }

        public static uint GetColor(int r, int g, int b) => (uint)(((r & 255) << 16) | ((g & 255) << 8) | (b & 255));
        public static COLOR_U8 GetColorU8(int r, int g, int b, int a) => new COLOR_U8 { r = (byte)r, g = (byte)g, b = (byte)b, a = (byte)a };

        static readonly Random random = new Random(0);
        public static int GetRand(int max) => random.Next(0, max + 1);

        // Screen and camera: a left-handed look-at view, perspective with a 60 degree vertical
        // field of view, depth 0..1 from near to far.
        static int screen_w = 640, screen_h = 480;
        static VECTOR eye = VGet(0, 0, -10), ax = VGet(1, 0, 0), ay = VGet(0, 1, 0), az = VGet(0, 0, 1);
        static float near = 10, far = 10000;
        static readonly float focal = (float)(1 / Math.Tan(Math.PI / 6));
        static float Aspect => (float)screen_w / screen_h;

        public static int SetGraphMode(int w, int h, int bits) { screen_w = w; screen_h = h; return 0; }

        public static int SetCameraPositionAndTarget_UpVecY(VECTOR pos, VECTOR target)
        {
            eye = pos;
            az = Norm(VSub(target, pos));
            ax = Norm(Cross(VGet(0, 1, 0), az));
            ay = Cross(az, ax);
            return 0;
        }

        public static int SetCameraNearFar(float n, float f) { near = n; far = f; return 0; }

        static VECTOR ToView(VECTOR p) { VECTOR d = VSub(p, eye); return VGet(Dot(d, ax), Dot(d, ay), Dot(d, az)); }

        public static VECTOR ConvWorldPosToScreenPos(VECTOR p)
        {
            VECTOR v = ToView(p);
            return VGet((v.x * focal / Aspect / v.z + 1) * screen_w / 2, (1 - v.y * focal / v.z) * screen_h / 2,
                far / (far - near) * (1 - near / v.z));
        }

        public static VECTOR ConvScreenPosToWorldPos(VECTOR s)
        {
            float vz = near / (1 - s.z * (far - near) / far);
            float vx = (s.x * 2 / screen_w - 1) * Aspect * vz / focal;
            float vy = (1 - s.y * 2 / screen_h) * vz / focal;
            return VAdd(eye, VAdd(VScale(ax, vx), VAdd(VScale(ay, vy), VScale(az, vz))));
        }

        /// <summary>TRUE when the whole box lies outside the view volume.</summary>
        public static int CheckCameraViewClip_Box(VECTOR min, VECTOR max)
        {
            bool[] outside = { true, true, true, true, true, true };
            for (int i = 0; i < 8; i++)
            {
                VECTOR v = ToView(VGet((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                float hx = v.z * Aspect / focal, hy = v.z / focal;
                outside[0] &= v.z < near;
                outside[1] &= v.z > far;
                outside[2] &= v.x < -hx;
                outside[3] &= v.x > hx;
                outside[4] &= v.y < -hy;
                outside[5] &= v.y > hy;
            }
            return Array.IndexOf(outside, true) >= 0 ? TRUE : FALSE;
        }

        // Text files
        static readonly Dictionary<int, StreamReader> files = new Dictionary<int, StreamReader>();
        static int next_file = 1;

        public static int FileRead_open(string path)
        {
            if (!File.Exists(path)) return 0;
            files[next_file] = new StreamReader(path, Encoding.UTF8);
            return next_file++;
        }

        public static int FileRead_gets(StringBuilder buffer, int size, int handle)
        {
            if (!files.TryGetValue(handle, out StreamReader reader)) return -1;
            string line = reader.ReadLine();
            if (line == null) return -1;
            if (line.Length > size - 1) line = line.Substring(0, size - 1);
            buffer.Clear().Append(line);
            return line.Length;
        }

        public static int FileRead_eof(int handle) => !files.TryGetValue(handle, out StreamReader reader) || reader.EndOfStream ? TRUE : FALSE;

        public static int FileRead_close(int handle)
        {
            if (files.TryGetValue(handle, out StreamReader reader)) reader.Dispose();
            return files.Remove(handle) ? 0 : -1;
        }

        // Images: a handle keeps the file name and the pixel size.
        class Graph { public string name; public int w, h; }
        static readonly List<Graph> graphs = new List<Graph> { null };

        static int AddGraph(string name, int w, int h) { graphs.Add(new Graph { name = name, w = w, h = h }); return graphs.Count - 1; }
        static Graph FindGraph(int handle) => handle > 0 && handle < graphs.Count ? graphs[handle] : null;

        /// <summary>
        /// Takes width and height from bytes 16 to 23, where a PNG file keeps them big-endian,
        /// without checking that the file is a PNG; DxLib decodes the whole image and also loads
        /// BMP, JPEG and other formats, so any other file here gets whatever those bytes hold.
        /// </summary>
        static bool ReadPngSize(string path, out int w, out int h)
        {
            w = h = 0;
            if (!File.Exists(path)) return false;
            byte[] head = new byte[24];
            using (FileStream fs = File.OpenRead(path)) fs.Read(head, 0, head.Length);
            w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
            h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
            return true;
        }

        public static int LoadGraph(string path) => ReadPngSize(path, out int w, out int h) ? AddGraph(Path.GetFileName(path), w, h) : -1;

        /// <summary>
        /// Ignores xnum and ynum and never opens the image, so any count and piece size succeed and
        /// each piece is recorded as xsize by ysize; DxLib cuts the loaded image into xnum by ynum
        /// pieces.
        /// </summary>
        public static int LoadDivGraph(string path, int allnum, int xnum, int ynum, int xsize, int ysize, int[] handles)
        {
            if (!File.Exists(path)) return -1;
            for (int i = 0; i < allnum; i++) handles[i] = AddGraph(Path.GetFileName(path), xsize, ysize);
            return 0;
        }

        public static int MakeGraph(int w, int h) => AddGraph(null, w, h);
        public static int MakeScreen(int w, int h, int trans) => AddGraph(null, w, h);

        public static int GetGraphSize(int handle, out int w, out int h)
        {
            Graph g = FindGraph(handle);
            w = g?.w ?? 0;
            h = g?.h ?? 0;
            return g == null ? -1 : 0;
        }

        public static int GetGraphSizeF(int handle, out float w, out float h)
        {
            int ret = GetGraphSize(handle, out int wi, out int hi);
            w = wi;
            h = hi;
            return ret;
        }

        public static int DeleteGraph(int handle)
        {
            if (FindGraph(handle) == null) return -1;
            graphs[handle] = null;
            return 0;
        }

        // Sound
        class Sound { public string name; public bool playing, once; public int volume = 255; }
        static readonly List<Sound> sounds = new List<Sound> { null };
        static Sound FindSound(int handle) => handle > 0 && handle < sounds.Count ? sounds[handle] : null;

        public static int LoadSoundMem(string path)
        {
            if (!File.Exists(path)) return -1;
            sounds.Add(new Sound { name = Path.GetFileName(path) });
            return sounds.Count - 1;
        }

        public static int PlaySoundMem(int handle, int playtype, int topflag = TRUE)
        {
            Sound s = FindSound(handle);
            if (s == null) return -1;
            s.playing = true;
            s.once = playtype != DX_PLAYTYPE_LOOP;
            started.Add(s.name);
            return 0;
        }

        public static int StopSoundMem(int handle)
        {
            Sound s = FindSound(handle);
            if (s == null) return -1;
            s.playing = false;
            return 0;
        }

        public static int CheckSoundMem(int handle) => FindSound(handle) is Sound s ? (s.playing ? TRUE : FALSE) : -1;

        /// <summary>
        /// The stored volume is never read again, since this stub plays nothing; in DxLib it sets
        /// the playback volume, 0 to 255.
        /// </summary>
        public static int ChangeVolumeSoundMem(int volume, int handle)
        {
            Sound s = FindSound(handle);
            if (s == null) return -1;
            s.volume = volume;
            return 0;
        }

        // Keys and pad from the script on standard input, resolved once per script line
        static readonly HashSet<int> held_keys = new HashSet<int>();
        static int held_pad;
        static bool held_close;
        static int held_frames;
        static bool is_pad;
        static int frame;

        public static int ProcessMessage()
        {
            while (held_frames <= 0)
            {
                string line = Console.In.ReadLine();
                if (line == null) return -1;
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                held_frames = int.Parse(words[0]);
                held_keys.Clear();
                held_pad = 0;
                held_close = false;
                for (int i = 1; i < words.Length; i++)
                {
                    if (words[i] == "CLOSE")
                    {
                        held_close = true;
                        continue;
                    }
                    var field = typeof(DX).GetField(words[i]);
                    if (field == null) throw new ArgumentException("unknown key " + words[i]);
                    if (words[i].StartsWith("PAD_INPUT_"))
                    {
                        held_pad |= (int)field.GetValue(null);
                        is_pad = true;
                    }
                    else if (words[i].StartsWith("KEY_INPUT_"))
                    {
                        held_keys.Add((int)field.GetValue(null));
                    }
                }
            }
            held_frames--;
            frame++;
            return 0;
        }

        public static int CheckHitKey(int code) => held_keys.Contains(code) ? 1 : 0;
        public static int GetJoypadNum() => is_pad ? 1 : 0;
        /// <summary>
        /// Ignores which pad is asked for and returns the bits of the current script line; DxLib
        /// reads the named input device.
        /// </summary>
        public static int GetJoypadInputState(int pad) => held_pad;
        /// <summary>
        /// Ignores state_reset_flag: the flag holds for every frame of a script line with CLOSE,
        /// while DxLib clears it after reporting when that argument is TRUE.
        /// </summary>
        public static int GetWindowUserCloseFlag(int state_reset_flag = FALSE) => held_close ? TRUE : FALSE;

        public static int WaitTimer(int ms)
        {
            System.Threading.Thread.Sleep(ms);
            return 0;
        }

        // The screen: drawing records the images for the trace.
        static readonly List<string> drawn = new List<string>();
        static readonly List<string> started = new List<string>();
        static readonly string trace = Environment.GetEnvironmentVariable("DXLIB_TRACE");

        static int Draw(int handle)
        {
            Graph g = FindGraph(handle);
            if (g == null) return -1;
            if (g.name != null && !drawn.Contains(g.name)) drawn.Add(g.name);
            return 0;
        }

        /// <summary>
        /// Returns at once, where DxLib by default waits for the display's vertical sync, so a run
        /// here goes as fast as the machine allows and only WaitTimer spends real time.
        /// </summary>
        public static int ScreenFlip()
        {
            if (!string.IsNullOrEmpty(trace))
            {
                File.AppendAllText(trace, frame + " " + string.Join(" ", drawn) + " | " + string.Join(" ", started) + "\n");
            }
            drawn.Clear();
            started.Clear();
            // A sound played once counts as playing until the end of its frame.
            foreach (Sound s in sounds) if (s != null && s.once) s.playing = false;
            return 0;
        }

        public static int DrawGraph(int x, int y, int handle, int trans) => Draw(handle);
        public static int DrawGraphF(float x, float y, int handle, int trans) => Draw(handle);
        public static int DrawTurnGraph(int x, int y, int handle, int trans) => Draw(handle);
        public static int DrawTurnGraphF(float x, float y, int handle, int trans) => Draw(handle);
        public static int DrawExtendGraph(int x1, int y1, int x2, int y2, int handle, int trans) => Draw(handle);
        public static int DrawRectGraph(int x, int y, int src_x, int src_y, int w, int h, int handle, int trans, int turn = FALSE) => Draw(handle);
        public static int DrawRectGraphF(float x, float y, int src_x, int src_y, int w, int h, int handle, int trans, int turn = FALSE) => Draw(handle);
        public static int DrawPolygonIndexed3D(VERTEX3D[] vertex, int vertex_num, ushort[] indices, int polygon_num, int handle, int trans) => Draw(handle);
        public static int DrawBox(int x1, int y1, int x2, int y2, uint color, int fill) => 0;
        public static int DrawBoxAA(float x1, float y1, float x2, float y2, uint color, int fill, float thickness = 1) => 0;
        public static int DrawCircleAA(float x, float y, float r, int posnum, uint color, int fill = TRUE, float thickness = 1) => 0;

        // Display
        public static int GetDisplayNum() => 1;

        /// <summary>
        /// Reports one 1920 by 1080 primary display at the origin for any index, where DxLib
        /// reports the actual monitors.
        /// </summary>
        public static int GetDisplayInfo(int index, out int x, out int y, out int w, out int h, out int is_primary)
        {
            x = y = 0;
            w = 1920;
            h = 1080;
            is_primary = 1;
            return 0;
        }

        // Everything else changes nothing.
        public static int DxLib_Init() => 0;
        public static int DxLib_End() => 0;
        public static int SetOutApplicationLogValidFlag(int flag) => 0;
        public static int SetUseDXArchiveFlag(int flag) => 0;
        public static int SetDXArchiveExtension(string extension) => 0;
        public static int SetDXArchiveKeyString(string key) => 0;
        public static int SetWindowVisibleFlag(int flag) => 0;
        public static int SetBackgroundColor(int r, int g, int b) => 0;
        public static int SetWindowText(string text) => 0;
        public static int SetWindowSize(int w, int h) => 0;
        public static int ChangeWindowMode(int flag) => 0;
        public static int SetWindowSizeExtendRate(double rate) => 0;
        public static int SetWindowUserCloseEnableFlag(int flag) => 0;
        public static int SetUseZBuffer3D(int flag) => 0;
        public static int SetWriteZBuffer3D(int flag) => 0;
        public static int SetMaterialUseVertDifColor(int flag) => 0;
        public static int SetMaterialUseVertSpcColor(int flag) => 0;
        public static int SetUseLighting(int flag) => 0;
        public static int SetTextureAddressModeUV(int mode_u, int mode_v) => 0;
        public static int SetUseASyncLoadFlag(int flag) => 0;
        public static int SetDrawScreen(int handle) => 0;
        public static int ClearDrawScreen() => 0;
        public static int SetDrawMode(int mode) => 0;
        public static int SetDrawBlendMode(int mode, int param) => 0;
        public static int GraphFilter(int handle, int type, params int[] args) => 0;
        public static int GetDrawScreenGraph(int x1, int y1, int x2, int y2, int handle) => 0;
        public static int StartJoypadVibration(int pad, int power, int time) => 0;
    }
}
