// Stand-ins for the maker's Windows Forms controls in NetWrixLib: the folder browser (a shell dialog on Windows,
// here a FolderBrowserDialog), the horizontal line, and the modal progress window that runs a long task.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NetWrixLib
{
	public enum BrowseFlags
	{
		BIF_RETURNONLYFSDIRS = 0x0001
	}

	public enum CsIdl
	{
		CSIDL_DESKTOP = 0x0000,
		CSIDL_NETWORK = 0x0012
	}

	public class FolderBrowser : Component
	{
		public string Title = string.Empty;
		public BrowseFlags Flags;
		public string DirectoryPath = string.Empty;
		public string DisplayName = string.Empty;

		/// <summary>
		/// This stub ignores the root argument and the Flags field: it shows a FolderBrowserDialog
		/// that starts at DirectoryPath. The shell folder dialog that these CSIDL and BIF values
		/// belong to starts its tree at the given root folder (the desktop or the network) and
		/// applies the flags.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner, CsIdl root)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = Title;
				dialog.SelectedPath = DirectoryPath;
				DialogResult result = dialog.ShowDialog(owner);
				if (result == DialogResult.OK)
				{
					DirectoryPath = dialog.SelectedPath;
					DisplayName = System.IO.Path.GetFileName(DirectoryPath);
				}
				return result;
			}
		}
	}

	public class HLine : Control
	{
		private int rightIndent;

		public HLine()
		{
			Height = 2;
		}

		public void SetRightIndent(int indent)
		{
			rightIndent = indent;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int right = Width - rightIndent;
			e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, right, 0);
			e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, 1, right, 1);
		}
	}

	public interface ILongTask
	{
		void RunTask();
		void CancelTask();
	}

	public class ProgressBarF : Form
	{
		public static bool ExportToSharedMemory_Progress;
		public int current;
		public int min;
		public int max = 100;
		public bool doCancel;
		public string title = string.Empty;
		private readonly ProgressBar bar = new ProgressBar();
		private readonly Label label = new Label();
		private readonly Button cancel = new Button();
		private ILongTask task;
		public Exception Error;

		public ProgressBarF()
		{
			Text = "Progress";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(420, 110);
			ControlBox = false;
			label.SetBounds(12, 10, 396, 20);
			bar.SetBounds(12, 36, 396, 20);
			cancel.SetBounds(320, 70, 88, 26);
			cancel.Text = "Cancel";
			cancel.Click += delegate { CancelTask(); };
			Controls.AddRange(new Control[] { label, bar, cancel });
		}

		public void CancelTask()
		{
			doCancel = true;
			cancel.Enabled = false;
			if (task != null)
				task.CancelTask();
		}

		public void Do(ILongTask longTask)
		{
			task = longTask;
			Thread worker = new Thread(delegate ()
			{
				try
				{
					longTask.RunTask();
				}
				catch (Exception e)
				{
					Error = e;
					Complete();
				}
			});
			worker.IsBackground = true;
			Shown += delegate { worker.Start(); };
			ShowDialog();
			worker.Join();
		}

		public void Complete()
		{
			if (IsHandleCreated)
				BeginInvoke((MethodInvoker)delegate { Close(); });
		}

		public void ShowProgress(int value, string text)
		{
			current = value;
			System.Diagnostics.Trace.TraceInformation(text);
			if (!IsHandleCreated)
				return;
			BeginInvoke((MethodInvoker)delegate
			{
				Text = title.Length > 0 ? title : Text;
				bar.Minimum = min;
				bar.Maximum = Math.Max(max, min + 1);
				bar.Value = Math.Max(bar.Minimum, Math.Min(value, bar.Maximum));
				label.Text = text;
			});
		}
	}
}
