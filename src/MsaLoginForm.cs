/*
 * Shows the device code in a small dark dialog and runs the login flow behind it. The constructor
 * builds the controls, creates the window handle and starts RunFlow on a pool thread. RunFlow
 * calls DeviceCodeStart and then DeviceCodePoll, and posts each UI change through SafeInvoke,
 * which drops updates once the form is disposed. Closing the form sets _cancel, which the poll
 * loop reads. The outcome reaches OnDone as an account or as an error text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldeVan
{
    /// <summary>
    ///  微软账号登录弹窗：显示设备码与操作说明。
    ///  登录线程在窗口释放后仍可能回调，这里做防护（见 SafeInvoke）。
    /// </summary>
    internal sealed class MsaLoginForm : Form
    {
        /// <summary>
        /// Called directly on the flow's thread, not marshalled to the UI thread: (account, null)
        /// on success, (null, message) on failure or timeout. It is not called once the form is
        /// closed before the result.
        /// </summary>
        public Action<MsaAuth.MsaAccount, string> OnDone;

        private static readonly Color ColBg = Color.FromArgb(23, 23, 27);
        private static readonly Color ColBorder = Color.FromArgb(46, 46, 54);
        private static readonly Color ColText = Color.FromArgb(232, 232, 232);
        private static readonly Color ColMuted = Color.FromArgb(154, 154, 165);
        private static readonly Color ColOk = Color.FromArgb(128, 210, 128);
        private static readonly Color ColErr = Color.FromArgb(255, 118, 112);
        private readonly Button _btnOpen;
        private readonly Button _btnCopy;
        private readonly Button _btnClose;
        /// <summary>
        /// Volatile because FormClosed writes it on the UI thread while the poll loop reads it on a
        /// pool thread.
        /// </summary>
        private volatile bool _cancel;
        /// <summary>
        /// Written by the flow once the device code arrives and read by the Open button on the UI
        /// thread.
        /// </summary>
        private volatile string _verifyUrl;

        private readonly Label _lblStatus;
        private readonly Label _lblCode;

        public MsaLoginForm()
        {
            Text = Strings.Get("MsaTitle");
            Font = new Font("Segoe UI", 9f);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 190);
            // 暗色主题。
            BackColor = ColBg;
            ForeColor = ColText;

            Label lStep = new Label
            {
                Text = Strings.Get("MsaStep1"), AutoSize = true,
                Location = new Point(14, 14),
                ForeColor = ColText, BackColor = Color.Transparent
            };

            _lblCode = new Label
            {
                Text = "...",
                Font = new Font("Consolas", 16, FontStyle.Bold),
                ForeColor = Color.FromArgb(240, 192, 74),
                BackColor = Color.Transparent,
                AutoSize = true, Location = new Point(14, 40)
            };

            _lblStatus = new Label
            {
                Text = Strings.Get("MsaWaiting"), AutoSize = true,
                Location = new Point(14, 86), ForeColor = ColMuted,
                BackColor = Color.Transparent
            };

            _btnOpen = new Button
            {
                Text = Strings.Get("MsaOpenPage"),
                Location = new Point(14, 140), Width = 150
            };
            _btnCopy = new Button
            {
                Text = Strings.Get("MsaCopy"),
                Location = new Point(172, 140), Width = 100
            };
            _btnClose = new Button
            {
                Text = Strings.Get("MsaClose"),
                DialogResult = DialogResult.Cancel,
                Location = new Point(418, 140), Width = 48
            };
            foreach (Button b in new[] { _btnOpen, _btnCopy, _btnClose }) StyleBtn(b);
            CancelButton = _btnClose;

            _btnOpen.Click += delegate
            {
                string url = _verifyUrl;
                // Used until the server's verification URL is known.
                if (string.IsNullOrEmpty(url)) url = "https://www.microsoft.com/link";
                try { System.Diagnostics.Process.Start(url); } catch { }
            };
            _btnCopy.Click += delegate
            {
                try
                {
                    // Tag is set only together with the real code, so copying before it arrives
                    // yields an empty string rather than "...".
                    Clipboard.SetText((_lblCode.Tag as string) ?? "");
                    _lblStatus.Text = Strings.Get("MsaCopied");
                    _lblStatus.ForeColor = ColOk;
                }
                catch { }
            };

            Controls.AddRange(new Control[]
            {
                lStep, _lblCode, _lblStatus,
                _btnOpen, _btnCopy, _btnClose
            });
            Program.ApplyFormIcon(this);

            FormClosed += delegate { _cancel = true; };
            // The flow starts on a pool thread from the constructor. The handle is made first, so
            // an update that arrives before the dialog is shown (the device code) is not dropped.
            CreateHandle();
            System.Threading.Tasks.Task.Run(new Action(RunFlow));
        }

        private static void StyleBtn(Button b)
        {
            b.FlatStyle = FlatStyle.Flat;
            b.BackColor = Color.FromArgb(42, 42, 50);
            b.ForeColor = ColText;
            b.FlatAppearance.BorderSize = 1;
            b.FlatAppearance.BorderColor = ColBorder;
            b.FlatAppearance.MouseOverBackColor = Color.FromArgb(54, 54, 64);
        }

        // 窗口已释放或句柄销毁后，BeginInvoke 会抛 ObjectDisposedException /
        // InvalidOperationException；这里统一兜住。
        void SafeInvoke(Action a)
        {
            // The early check avoids posting to a dead form; the inner check covers a close that
            // happens between posting and running.
            if (IsDisposed || Disposing) return;
            try
            {
                BeginInvoke(new MethodInvoker(() => { if (!IsDisposed) a(); }));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        void SetStatus(string s, Color c)
        {
            SafeInvoke(delegate { _lblStatus.Text = s; _lblStatus.ForeColor = c; });
        }

        /// <summary>
        /// async void, so every exception has to be caught inside; none may escape.
        /// </summary>
        async void RunFlow()
        {
            try
            {
                MsaAuth.DeviceCode dc = await MsaAuth.DeviceCodeStart();
                // Stored before the UI update, so the Open button works as soon as the code is
                // shown.
                _verifyUrl = dc.VerifyUrl;
                SafeInvoke(delegate
                {
                    _lblCode.Text = dc.UserCode;
                    _lblCode.Tag = dc.UserCode;
                });

                MsaAuth.MsaAccount acc = await MsaAuth.DeviceCodePoll(
                    dc, delegate { return _cancel; },
                    delegate(string msg) { SetStatus(msg, ColMuted); });

                // A closed or cancelled dialog ends silently, without calling OnDone.
                if (IsDisposed || _cancel) return;
                if (acc == null)
                {
                    // Cancellation was handled above, so a null here means the code expired.
                    SetStatus(Strings.Get("MsaFail") + " (timeout)", ColErr);
                    if (OnDone != null) OnDone(null, "timeout");
                    return;
                }
                SetStatus(Strings.Get("MsaDone") + ": " + acc.Name, ColOk);
                if (OnDone != null) OnDone(acc, null);
                // Leaves the success message visible for 600 ms before closing.
                await System.Threading.Tasks.Task.Delay(600);
                SafeInvoke(delegate { Close(); });
            }
            catch (Exception ex)
            {
                // After disposal, errors are dropped, and OnDone is not called.
                if (IsDisposed) return;
                SetStatus(Strings.Get("MsaFail") + ": " + ex.Message, ColErr);
                if (OnDone != null) OnDone(null, ex.Message);
            }
        }
    }
}
