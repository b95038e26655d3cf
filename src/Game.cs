/*
 * Program entry point: sets up DxLib for a windowed 1280×720 32-bit screen scaled to the monitor,
 * enables depth buffering and vertex colors with lighting off, runs the Action game loop and shuts
 * DxLib down afterwards. The window stays hidden during setup and is shown only after one cleared
 * frame has been flipped.
 */
using DxLibDLL;

namespace mirilio
{
    static class Game
    {
        // アプリケーションのメインのエントリーポイントです
        static void Main()
        {
            // 定義を初期化する
            Definition.InitDefinition();

            {
                // ログファイルを生成させない
                DX.SetOutApplicationLogValidFlag(0);

                // アーカイブファイルを使用する
                DX.SetUseDXArchiveFlag(1);
                DX.SetDXArchiveExtension("dat");
                DX.SetDXArchiveKeyString("YOUR_ARCHIVE_KEY");

                // ウィンドウを非表示にする
                DX.SetWindowVisibleFlag(0);

                // 背景色を黒にする
                DX.SetBackgroundColor(0, 0, 0);

                {
                    // The first display whose reported dpi value equals 1 picks the scale: wider
                    // than 1920 gives 1.5, 1600 to 1920 keeps 1, narrower gives 0.75; e.g. a
                    // 2560-wide display yields a 1920×1080 window. If no display matches, the
                    // scale stays 1.
                    double window_size_rate_match = 1;

                    // 各モニターの大きさを取得し、適切な値を抽出する
                    for (int i = 0; i < DX.GetDisplayNum(); i++)
                    {
                        int x, y, w, h, dpi;
                        DX.GetDisplayInfo(i, out x, out y, out w, out h, out dpi);
                        if(dpi == 1)
                        {
                            if(w > 1920)
                            {
                                window_size_rate_match = 1.5;
                                break;
                            }
                            else if(w >= 1600)
                            {
                                break;
                            }
                            else
                            {
                                window_size_rate_match = 0.75;
                                break;
                            }
                        }
                    }

                    DX.SetWindowText(Definition.GameTitle);
                    DX.SetGraphMode(1280, 720, 32);
                    DX.SetWindowSize(1280, 720);
                    DX.ChangeWindowMode(1);

                    // モニターに合わせてウィンドウサイズを変更する
                    DX.SetWindowSizeExtendRate(window_size_rate_match);
                }

                // DXライブラリ初期化処理
                if (DX.DxLib_Init() == -1)
                    return;

                // Zバッファを有効にする
                DX.SetUseZBuffer3D(1);
                // Zバッファへの書き込みを有効にする
                DX.SetWriteZBuffer3D(1);
                // マテリアルの頂点カラーオン
                DX.SetMaterialUseVertDifColor(1);
                // マテリアルの頂点スペキュラカラーオン
                DX.SetMaterialUseVertSpcColor(1);
                // ライティングを無効化
                DX.SetUseLighting(0);
                // テクスチャのアドレスモードをラップにする
                DX.SetTextureAddressModeUV(1, 1);

                // 描画先を裏画面へ変更
                DX.SetDrawScreen(DX.DX_SCREEN_BACK);

                DX.ClearDrawScreen();

                DX.ScreenFlip();

                // The close button no longer ends the program by itself; DxLib only records the
                // request.
                DX.SetWindowUserCloseEnableFlag(0);
                DX.SetWindowVisibleFlag(1);
            }

            // アクションゲームを生成する
            Action action = new Action();
            action.Run();

            // DXライブラリの終了処理
            DX.DxLib_End();
        }
    }
}
