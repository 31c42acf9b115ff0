using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CustomWindowLib;
using Newtonsoft.Json;
using NorvaVan.Server;
using NorvaVan.Utilities;
using NorvaVanUtilities;

namespace NorvaVan
{
    /// <summary>
    /// The clip board: the list of clip tiles, adding by typing and by dropping, deleting, clearing,
    /// the toast for a clip that arrives while the board is hidden, and the error notice.
    /// </summary>
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        #region Clip board

        /// <summary>
        /// The data of the drop being handled, handed from RootGrid_Drop to HandleClippyDrop.
        /// </summary>
        private System.Windows.IDataObject m_DropData;

        /// <summary>
        /// Where saveClipBoard keeps the board on exit and LoadClips finds it again: the per-user
        /// folder that holds the sandbox.
        /// </summary>
        private static string ClipBoardFile
        {
            get { return Path.Combine(Path.GetDirectoryName(Constants.GetSandboxDirectory()), "ClipBoard.json"); }
        }

        private void RootGrid_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            ClippyBoard_ClippyDragEnter();
        }

        private void RootGrid_DragLeave(object sender, DragEventArgs e)
        {
            // Going from one element of the board to another raises this too; only leaving the
            // board hides the overlay.
            Point p = e.GetPosition(RootGrid);
            if (p.X <= 0 || p.Y <= 0 || p.X >= RootGrid.ActualWidth || p.Y >= RootGrid.ActualHeight)
            {
                Overlay.Show(false);
            }
        }

        private void RootGrid_Drop(object sender, DragEventArgs e)
        {
            // A copy: the source keeps its files, as a move would have it delete them.
            e.Effects = DragDropEffects.Copy;
            m_DropData = e.Data;
            ClippyBoard_ClippyDrop();
        }

        private void AddNew_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter adds the entry as a clip.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                insertClip();
            }
        }

        private void AddClipLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            insertClip();
        }

        private void HandleClippyDragEnter()
        {
            Overlay.Show(true);
        }

        /// <summary>
        /// Hands the dropped text or files to GlideClipboard. Too many files, a folder or a file
        /// too big come back as error codes and are shown; the clips that went up come onto the
        /// board through ClipPosted.
        /// </summary>
        private void HandleClippyDrop()
        {
            Overlay.Show(false);
            System.Windows.IDataObject data = m_DropData;
            m_DropData = null;

            GlideClipboard.error_codes result = GlideClipboard.dropClip(data, UserSettings.DeviceID, ClipPosted);
            if (result != GlideClipboard.error_codes.Success)
            {
                ShowError(result);
            }
        }

        /// <summary>
        /// Makes the entry box's text a clip and posts it. Text that is just what was pasted in
        /// counts as pasted, anything else as typed; an empty entry makes no clip.
        /// </summary>
        private void SubmitClip()
        {
            string text = AddNew.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            clip_action action = text == EntryPasted ? clip_action.CTRLV : clip_action.TYPE;

            Clips clips = new Clips();
            clips.addClip(GlideClipboard.createClip(text, action));
            GlideClipboard.dropClipAsync(clips, UserSettings.DeviceID, ClipPosted);

            AddNew.Text = string.Empty;
            EntryPasted = "";
        }

        /// <summary>
        /// The outcome of a post. Once the server holds the new clips, reading its list brings
        /// them onto the board (clipListChanged); a failed post is shown.
        /// </summary>
        private async void ClipPosted(IAsyncResult result)
        {
            if (((ClipCallbackResult)result).Success)
            {
                await m_ServerConnection.getClips();
            }
            else
            {
                await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ShowError(GlideClipboard.error_codes.CanvasSyncFailed);
                }));
            }
        }

        /// <summary>
        /// The server's clips; those not on the board yet are added.
        /// </summary>
        private void clipListChanged(List<Clip> clips)
        {
            processClips(clips);
        }

        /// <summary>
        /// Fills the board: first with the clips saved on exit, then with the server's.
        /// </summary>
        private async void LoadClips()
        {
            foreach (Clip clip in ReadSavedClipBoard())
            {
                addClip(clip, -1, false);
            }
            await m_ServerConnection.getClips();
        }

        private List<Clip> ReadSavedClipBoard()
        {
            try
            {
                if (File.Exists(ClipBoardFile))
                {
                    Clips saved = JsonConvert.DeserializeObject<Clips>(File.ReadAllText(ClipBoardFile));
                    if (saved != null)
                    {
                        return saved.clips.ToList();
                    }
                }
            }
            catch (Exception e)
            {
                m_log.Error("ReadSavedClipBoard: " + e.Message);
            }
            return new List<Clip>();
        }

        /// <summary>
        /// Keeps the board's clips for the next start.
        /// </summary>
        private void saveClipBoard()
        {
            try
            {
                Clips clips = new Clips { clips = mClipTypeCollection.Select(cc => cc.clip).ToArray() };
                Directory.CreateDirectory(Path.GetDirectoryName(ClipBoardFile));
                File.WriteAllText(ClipBoardFile, JsonConvert.SerializeObject(clips));
            }
            catch (Exception e)
            {
                m_log.Error("saveClipBoard: " + e.Message);
            }
        }

        /// <summary>
        /// Adds a clip's tile; an index of -1 places it by its time stamp, newest first.
        /// </summary>
        private void addClip(Clip clip, int index, bool scrollIntoView)
        {
            if (index < 0)
            {
                index = GlideClipboard.getInsertIndex(mClipTypeCollection, clip);
            }
            InsertClipControl(clip, index, scrollIntoView);
        }

        /// <summary>
        /// Puts a tile for the clip at index (past the end goes last), unless the board already
        /// shows that clip. scrollIntoView brings the new tile into sight.
        /// </summary>
        private void InsertClipControl(Clip clip, int index, bool scrollIntoView)
        {
            if (FindClipControl(clip.clip_id) != null)
            {
                return;
            }
            ClipControl cc = new ClipControl(clip);
            cc.DeleteClicked += ClipControl_DeleteClicked;
            mClipTypeCollection.Insert(Math.Max(0, Math.Min(index, mClipTypeCollection.Count)), cc);

            CollapseEmptyCanvasControl();
            m_sysTray.SetIcon(getNumberOfClips());
            if (scrollIntoView)
            {
                ClipPanel.ScrollIntoView(cc);
            }
        }

        /// <summary>
        /// The tile of the clip with this id, or null. Runs on the UI thread, which owns the list,
        /// also when called from another thread.
        /// </summary>
        private ClipControl FindClipControl(string clip_id)
        {
            return Dispatcher.Invoke(() => mClipTypeCollection.FirstOrDefault(cc => cc.clip.clip_id == clip_id));
        }

        /// <summary>
        /// Takes the tile off the board and deletes its clip on the server.
        /// </summary>
        private void ClipControl_DeleteClicked(object sender, EventArgs e)
        {
            ClipControl cc = (ClipControl)sender;
            mClipTypeCollection.Remove(cc);
            Task.Run(() => deleteClip(cc));

            if (mClipTypeCollection.Count == 0 && this.SettingsView.Visibility != Visibility.Visible)
                this.EmptyCanvas.Visibility = Visibility.Visible;
            m_sysTray.SetIcon(getNumberOfClips());
        }

        private int getNumberOfClips()
        {
            return mClipTypeCollection.Count;
        }

        private void CollapseEmptyCanvasControl()
        {
            EmptyCanvas.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clears the clips on the server off the UI thread, then the board on it; if the server
        /// did not clear them, the board keeps them and the failure is shown.
        /// </summary>
        private async void ClearCanvasClicked_Dispatcher()
        {
            bool cleared = await Task.Run(() => ClearClipboardClicked());
            await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (cleared)
                {
                    ClearCanvas();
                }
                else
                {
                    ShowError(GlideClipboard.error_codes.CanvasSyncFailed);
                }
            }));
        }

        #endregion

        #region Toast and received-from

        private string GetClipToastText(Clip clip)
        {
            return ClipControl.GetClipText(clip);
        }

        private void OnToastClicked(object sender, EventArgs e)
        {
            openApp(true);
        }

        /// <summary>
        /// Marks the sending device's badge. The clip names its device, and the board keeps its
        /// devices by id.
        /// </summary>
        private void ShowClipReceivedFrom(string deviceName)
        {
            string deviceKey = deviceControlDictionary.FirstOrDefault(entry => entry.Value.device.name == deviceName).Key;
            if (deviceKey != null)
            {
                updateBadge(deviceKey);
            }
        }

        #endregion

        #region Error notice

        /// <summary>
        /// Shows the error notice with the code's message. The code goes in the control's Tag,
        /// where GetErrorCode reads it, and in its code, which its close button reports.
        /// </summary>
        private void ShowError(GlideClipboard.error_codes code)
        {
            errorMessage.Tag = code;
            errorMessage.code = code;
            errorMessage.Message.Text = App.L_Resource.getString(code.ToString());
            errorMessage.Visibility = Visibility.Visible;
        }

        private GlideClipboard.error_codes GetErrorCode(ErrorControl errorControl)
        {
            return (GlideClipboard.error_codes)errorControl.Tag;
        }

        #endregion
    }
}
