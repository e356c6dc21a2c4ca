/*
 * Reads gaze points from an eye tracker, averages the latest samples in a ring buffer, and moves
 * the mouse cursor to that average, scaled by the screen's horizontal DPI over 96. Main takes the
 * sample count from the first command-line argument and reads the DPI once. It then starts the
 * host and attaches the gaze handler. Finally it loops over console commands. The handler and the
 * command loop share the buffers, the counter and the mouse_enable flag through the lambda's
 * closure.
 */
using System;
using EyeXFramework;
using Tobii.EyeX.Framework;
using System.Drawing;          //追加 --> Point
using System.Windows.Forms;    //追加 --> Cursor

namespace MinimalGazeDataStream
{
    class Program
    {
        /// <summary>
        /// GetDeviceCaps indices for logical pixels per inch, horizontal and vertical.
        /// </summary>
        const int LOGPIXELSX = 88;
        const int LOGPIXELSY = 90;

        //DPI値を取得するためのWin32API呼び出し処理
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern System.IntPtr GetWindowDC(System.IntPtr hwnd);
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(System.IntPtr hdc, int index);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int ReleaseDC(System.IntPtr hwnd, System.IntPtr hdc);

        //高DPI設定に関わるコード（今回は追加機能用にだけ使っています）
        static int GetDpi_x()
        {
            //高DPI設定用DPIを取得する
            SetProcessDPIAware();
            // SetProcessDPIAware is called first so that GetDeviceCaps reports the real screen DPI
            // rather than the scaled 96. A zero window handle yields the DC of the whole screen.
            IntPtr hDc = GetWindowDC(System.IntPtr.Zero);
            int dpiX = GetDeviceCaps(hDc, LOGPIXELSX);
            int dpiY = GetDeviceCaps(hDc, LOGPIXELSY);
            // The DC from GetWindowDC is released once both values are read.
            ReleaseDC(System.IntPtr.Zero, hDc);

            // Only the horizontal value is returned, and Main scales both cursor axes by it.
            return dpiX;
        }

        public static void Main(string[] args)
        {
            //変数の宣言
            double total = 30;
            int dpi_x;

            //高DPI対応 DPIを取得する
            dpi_x = GetDpi_x();
            // The DPI is read once here, so a later change to display scaling is not picked up.
            System.Console.WriteLine("Dpi_x = " + dpi_x);

            //ログ出力
            Console.WriteLine("Listening for gaze data, input 'exit' command to exit...");
            
            /*-----追加機能①-----*/
            //スムージング回数はコマンドライン引数で指定（省略時は30）
            if (args.Length == 0)
            {
                total = 30;
                // With no argument the default count of 30 is echoed.
                System.Console.WriteLine("30");
            }
            else
            {
                // A fractional argument is truncated to a whole count, and a count below one is taken
                // as one; the array size, the modulus, the loop bound and the divisor all use it.
                total = Math.Max(1, (int)Double.Parse(args[0]));
            }

            //変数の宣言
            double[] origin_x = new double[(int)total];
            double[] origin_y = new double[(int)total];
            double sum_x = 0, ave_x = 0;
            double sum_y = 0, ave_y = 0;
            // cnt is both the ring index, taken modulo total, and the test for whether the buffer
            // has filled.
            int cnt = 0;
            int i;
            bool mouse_enable = true;

            System.Console.WriteLine("StartUp");
            using (var host = new EyeXHost())
            /*-----追加機能ここまで-----*/
            {
                // Create a data stream for the user's gaze point.
                using (var stream = host.CreateGazePointDataStream(GazePointDataMode.LightlyFiltered))
                {
                    /*-----追加機能②-----*/
                    // Start the interaction with the host.
                    host.Start();
                    /*-----追加機能②ここまで-----*/

                    /*-----追加機能③-----*/
                    // Attach an event handler to the stream.
                    stream.Next += (s, e) =>
                    {
                        //必要な変数の初期化
                        sum_x = 0;
                        // Sums start from zero on each sample because the whole buffer is summed
                        // again.
                        sum_y = 0;

                        //取得データをバッファに格納
                        origin_x[cnt % (int)total] = e.X;
                        // The modulo makes each new sample overwrite the oldest. With total 30,
                        // the 31st sample (cnt 30) goes to slot 0.
                        origin_y[cnt % (int)total] = e.Y;

                        //スムージング処理
                        if (cnt >= total - 1)
                        {
                            // The buffer is first full at cnt = total - 1, e.g. cnt 29 for 30
                            // slots.
                            for (i = 0; i < total; i++)
                            {
                                sum_x += origin_x[i];
                                sum_y += origin_y[i];
                            }

                            ave_x = sum_x / total;
                            ave_y = sum_y / total;
                        }

                        //cntのオーバーフロー対策
                        if (cnt == 100000000)
                        {
                            // After this reset, averaging and cursor moves pause until cnt climbs
                            // back to total - 1 and total.
                            cnt = 0;
                        }

                        //カーソル位置の更新 (高DPI設定に定義に合わせて計算)
                        if (cnt >= total)
                        {
                            // Moves begin one sample after the first average, e.g. at cnt 30 for
                            // total 30. At 144 DPI, an average x of 800 puts the cursor at 1200.
                            if (mouse_enable == true)
                            {
                                //Point型は整数でないといけないため座標はints型
                                System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)(ave_x * dpi_x / 96.0), (int)(ave_y * dpi_x / 96.0));
                            }
                        }

                        //カーソル位置の変更実行回数をカウント
                        cnt++;
                    };

                    

                    //コマンド受信
                    while (true)
                    {
                        // ReadLine returns null at the end of input, which ends the loop as "exit" does.
                        string message = System.Console.ReadLine();
                        // Each recognised command echoes a code: 0 for mouse_on, 1 for mouse_off.
                        // Any other text is ignored.
                        if (message == "mouse_on")
                        {
                            mouse_enable = true;
                            System.Console.WriteLine("0");

                        }
                        else if (message == "mouse_off")
                        {
                            mouse_enable = false;
                            System.Console.WriteLine("1");
                            
                        }
                        else if (message == "exit" || message == null)
                        {
                            // Leaving the loop disposes the stream and then the host through the
                            // enclosing using blocks.
                            break;
                        }
                    } //コマンド受信
                    /*-----追加機能③ここまで-----*/
                }
            }//追加機能②文 and using文
        }
    }
}
