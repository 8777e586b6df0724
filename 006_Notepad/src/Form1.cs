/*
 * Hosts the editor window: a multiline text box with a hidden find/replace panel above it, and the
 * menus that drive both. File, edit and search actions go to NotepadServices, which is given the
 * main text box at start-up. This class keeps only layout, font, zoom and wrap state. Font name
 * and size are read from the current user's registry at start-up and written back at exit or
 * close. Layout is recomputed on resize, when the soft input panel changes, and when the find
 * panel is toggled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using Notepad.Properties;

namespace Notepad
{
    public class Form1 : Form
    {
        // The InputPanel is the managed InputPanel of the OS.
        private InputPanel inputPanel1;

        /// <summary>
        /// The order of steps matters: controls must exist before their handles are used, and the
        /// services need textBox1 before a file is opened. If the first argument is not an existing
        /// file, all arguments are joined with spaces, so a path split at its spaces arrives whole.
        /// </summary>
        public Form1(string[] CommandArgs)
        {
            // Create visual elements.
            InitializeComponent();

            // Initialize extra pocket controls
            SHInitExtraControls();
            // This ensures that form's contents are shifted up when SIP appears.
            CreateWindowEx(0, WC_SIPPREF, String.Empty, WS_CHILD, 0, 0, 0, 0, Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // This ensures that panel's contents are shifted up when SIP appears.
            CreateWindowEx(0, WC_SIPPREF, String.Empty, WS_CHILD, 0, 0, 0, 0, panel1.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            // Initialize NotePad Services
            NotepadServices.Initialize(textBox1);

            // Open command-line argument specified file.
            // It may or may not be a file, which will be identified by the NotepadServices.
            if (CommandArgs != null && CommandArgs.Length > 0)
                NotepadServices.Open(
                    (File.Exists(CommandArgs[0])) ? CommandArgs[0] : String.Join(" ", CommandArgs)
                    );

            // Set the form title
            this.Text = NotepadServices.FileTitle;
            // Passing true loads the saved font and zoom rather than storing them, and it runs
            // after any file has been opened.
            SyncSettings(true);
            // The device shows the form full screen, which resizes it; here it keeps its first size.
            repositionOnResize();
        }

        #region COMPONENTS

        #region Menu items
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItemExit;
        private MenuItem menuItemNew;
        private MenuItem menuItemOpen;
        private MenuItem menuItemSaveAs;
        private MenuItem menuItemSave;
        private MenuItem menuItemWrap;
        private MenuItem menuItem8;
        private MenuItem menuItemAbout;
        private MenuItem menuItem3;
        private MenuItem menuItemZoom;
        private MenuItem menuItemZoomNormal;
        private MenuItem menuItemMag2x;
        private MenuItem menuItemMag4x;
        private MenuItem menuItem4;
        private MenuItem menuItemFontNormal;
        private MenuItem menuItemFontFixed;
        private MenuItem menuItemEdit;
        private MenuItem menuItemEditPaste;
        private MenuItem menuItem6;
        private MenuItem menuItemUndo;
        private MenuItem menuItem15;
        private MenuItem menuItemCut;
        private MenuItem menuItemCopy;
        private MenuItem menuItemClear;
        private MenuItem menuItem11;
        private MenuItem menuItemSelectAll;
        private MenuItem menuItemInsertDate;
        #endregion

        #region Form controls/visual elements
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox textBoxFind;
        private System.Windows.Forms.TextBox textBoxReplace;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonReplace;
        private System.Windows.Forms.Button buttonFind;
        private MenuItem menuItemFind;
        private CheckBox checkBoxCase;
        private CheckBox checkBoxReplaceAll;
        private MenuItem menuItemZoom_p75;
        private MenuItem menuItemZoom_p50;
        #endregion
        #endregion

        #region CODE

        #region Local consts

        // Constants used during constructor for managing the window
        private static readonly String WC_SIPPREF = "SIPPREF";
        private static readonly uint WS_CHILD = 0x40000000;

        #endregion

        #region Private functions

        /// <summary>
        /// Fits the find row to the form width, but only while the panel is shown. textBoxFind.Left
        /// serves as the margin at the left, between box and button, and at the right. For example,
        /// a width of 240 with a 72-wide button and a margin of 12 gives a box 240-72-36 = 132
        /// wide, and buttons at 12+132+12 = 156.
        /// </summary>
        void positionControls()
        {
            if (panel1.Visible)
            {
                textBoxFind.Width = this.Width - buttonFind.Width - textBoxFind.Left * 3;
                textBoxReplace.Width = textBoxFind.Width;
                buttonFind.Left = textBoxFind.Right + textBoxFind.Left;
                buttonReplace.Left = buttonFind.Left;
            }
        }

        /// <summary>
        /// Keeps the font name and style and changes only the point size. It then checks the zoom
        /// item whose size matches: 5, 7, 9, 14 and 20 are the 50%, 75%, 100%, 150% and 200% items.
        /// Any other size leaves every zoom item unchecked.
        /// </summary>
        void setZoom(float Size)
        {
            textBox1.Font = new Font(textBox1.Font.OriginalFontName, Size, textBox1.Font.Style);
            menuItemZoom_p50.Checked = (Size == 5F);
            menuItemZoom_p75.Checked = (Size == 7F);
            menuItemZoomNormal.Checked = (Size == 9F);
            menuItemMag2x.Checked = (Size == 14F);
            menuItemMag4x.Checked = (Size == 20F);
        }

        /// <summary>
        /// Gives textBox1 the height left below the find panel. The height is measured against the
        /// input panel's VisibleDesktop when that panel is enabled, and against the form otherwise.
        /// For example, a visible desktop of 180 with the 91-high panel shown leaves 89, and a
        /// negative result becomes 0.
        /// </summary>
        private void repositionOnResize()
        {
            positionControls();            
            int panelHeight = (panel1.Visible) ? panel1.Height : 0;
            int visibleHeight = (inputPanel1.Enabled) ? inputPanel1.VisibleDesktop.Height : this.ClientSize.Height;
            int textHeight = visibleHeight - panelHeight;
            textBox1.Height = (textHeight > 0) ? textHeight : 0;
        }

        /// <summary>
        /// Only the exact name "Courier New" selects the fixed font, which is always bold. Any
        /// other name, including an unknown one from the registry, falls back to regular Tahoma.
        /// The current size is kept, so zoom survives a font change.
        /// </summary>
        void setFont(String FontName)
        {
            Boolean fixedWidth = (FontName == "Courier New");
            textBox1.Font = new Font(
                (fixedWidth) ? "Courier New" : "Tahoma",
                textBox1.Font.Size, 
                (fixedWidth) ? FontStyle.Bold : FontStyle.Regular
            );
            menuItemFontNormal.Checked = (!fixedWidth);
            menuItemFontFixed.Checked = fixedWidth;
        }

        void setWrap(Boolean state)
        {
            menuItemWrap.Checked = state;
            textBox1.WordWrap = state;
        }

        /// <summary>
        /// With true, applies the saved font and zoom; otherwise stores the current font name and
        /// size as strings. The key is opened writable and created when missing. Font is applied
        /// before zoom, and each setter keeps the other's part of the font, so both settings take
        /// effect. Missing values default to Tahoma and 9.
        /// </summary>
        void SyncSettings(Boolean ReadOnly)
        {
            Microsoft.Win32.RegistryKey rkey = Registry.CurrentUser.OpenSubKey("Software\\Notepad\\Settings", true);
            if (rkey == null)
                rkey = Registry.CurrentUser.CreateSubKey("Software\\Notepad\\Settings");

            if (ReadOnly)
            {
                setFont(rkey.GetValue("Font", "Tahoma").ToString());
                setZoom(float.Parse(rkey.GetValue("Zoom", "9").ToString()));
                rkey.Close();
            }
            else
            {
                rkey.SetValue("Font", textBox1.Font.OriginalFontName, RegistryValueKind.String);
                rkey.SetValue("Zoom", textBox1.Font.Size.ToString(), RegistryValueKind.String);
                rkey.Close();
            }
        }
        #endregion

        #region Control Events
        private void menuItemWrap_Click(object sender, EventArgs e)
        {
            setWrap(!menuItemWrap.Checked);
        }

        /// <summary>
        /// Exit goes ahead only when the service allows the text to be discarded, and settings are
        /// saved just before leaving.
        /// </summary>
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            if (NotepadServices.IsTextDisposible())
            {
                SyncSettings(false);
                Application.Exit();
            }
        }

        /// <summary>
        /// The title changes only when the service reports success. The same holds for Save, Save
        /// As and New below.
        /// </summary>
        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            if (NotepadServices.Open())
                this.Text = NotepadServices.FileTitle;
        }

        /// <summary>
        /// Cancels the close when the text may not be discarded; settings are written only when the
        /// close proceeds.
        /// </summary>
        private void Form1_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = (!NotepadServices.IsTextDisposible());
            if (!e.Cancel)
                SyncSettings(false);
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            if (NotepadServices.Save())
                this.Text = NotepadServices.FileTitle;
        }

        private void menuItemSaveAs_Click(object sender, EventArgs e)
        {
            if (NotepadServices.SaveAs())
                this.Text = NotepadServices.FileTitle;
        }

        private void menuItemNew_Click(object sender, EventArgs e)
        {
            if (NotepadServices.New())
                this.Text = NotepadServices.FileTitle;
        }

        /// <summary>
        /// Showing or hiding the soft input panel changes the usable area, so the text box is
        /// resized.
        /// </summary>
        void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            repositionOnResize();
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            repositionOnResize();
        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show(
                String.Format(
                    "Notepad\nVersion {0}\n{1}\nCopyright 2008. Some Rights Reserved.\n\nSupport: http://www.notepad-support.example/",
                    Environment.Version.ToString(),
                    Environment.OSVersion.ToString()
                ),
                "About Notepad"
            );
        }
        #endregion

        #region Zoom-Font Menu events
        private void menuItemZoom_p75_Click(object sender, EventArgs e)
        {
            setZoom(7F);
        }

        private void menuItemZoom_p50_Click(object sender, EventArgs e)
        {
            setZoom(5F);
        }

        private void menuItemZoomNormal_Click(object sender, EventArgs e)
        {
            setZoom(9F);
        }

        private void menuItemMag2x_Click(object sender, EventArgs e)
        {
            setZoom(14F);
        }

        private void menuItemMag4x_Click(object sender, EventArgs e)
        {
            setZoom(20F);
        }

        private void menuItemFontNormal_Click(object sender, EventArgs e)
        {
            setFont("Tahoma");
        }

        private void menuItemFontFixed_Click(object sender, EventArgs e)
        {
            setFont("Courier New");
        }
        #endregion

        #region Edit Menu events

        private void menuItemEditPaste_Click(object sender, EventArgs e)
        {
            // Edit - Paste
            NotepadServices.Paste();
        }

        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            NotepadServices.Copy();
        }

        private void menuItemCut_Click(object sender, EventArgs e)
        {
            NotepadServices.Cut();
        }

        /// <summary>
        /// Hands the current date and time, formatted by the current culture, to the service's
        /// Paste overload that takes text.
        /// </summary>
        private void menuItemInsertDate_Click(object sender, EventArgs e)
        {
            NotepadServices.Paste(DateTime.Now.ToString());
        }

        private void menuItemSelectAll_Click(object sender, EventArgs e)
        {
            textBox1.SelectAll();
        }

        /// <summary>
        /// Acts only on a non-empty selection.
        /// </summary>
        private void menuItemClear_Click(object sender, EventArgs e)
        {
            if (textBox1.SelectionLength > 0)
                textBox1.SelectedText = String.Empty;
        }

        private void menuItemUndo_Click(object sender, EventArgs e)
        {
            textBox1.Undo();
        }
        
        /// <summary>
        /// Runs each time the Edit menu opens. Cut, Copy and Clear need a selection, Paste needs
        /// clipboard text (converted formats count), and Select All needs some text.
        /// </summary>
        private void menuItemEdit_Popup(object sender, EventArgs e)
        {
            // Maintain Edit menu state.
            menuItemUndo.Enabled = textBox1.CanUndo;
            menuItemCut.Enabled = (textBox1.SelectionLength > 0);
            menuItemClear.Enabled = menuItemCut.Enabled;
            menuItemCopy.Enabled = menuItemCut.Enabled;
            menuItemEditPaste.Enabled = System.Windows.Forms.Clipboard.GetDataObject()?.GetDataPresent(System.Windows.Forms.DataFormats.StringFormat, true) == true;
            menuItemSelectAll.Enabled = (textBox1.TextLength > 0);
        }
        #endregion
       
        #region Find Menu - Dialog functions
        /// <summary>
        /// The layout is redone after the visibility flip because repositionOnResize reads
        /// panel1.Visible. When the panel opens, an empty find box is seeded with the current
        /// selection.
        /// </summary>
        private void menuItemFind_Click(object sender, EventArgs e)
        {
            panel1.Visible = !panel1.Visible;
            menuItemFind.Checked = panel1.Visible;
            repositionOnResize();
            if (panel1.Visible)
            {
                if (textBoxFind.TextLength == 0 && textBox1.SelectionLength > 0)
                    textBoxFind.Text = textBox1.SelectedText;
                textBoxFind.Focus();
            }
        }

        /// <summary>
        /// An empty search term is refused with a message. Otherwise, Match Case chooses an exact
        /// or a case-ignoring comparison in the current culture.
        /// </summary>
        private void buttonFind_Click(object sender, EventArgs e)
        {
            if (textBoxFind.TextLength < 1)
            {
                System.Windows.Forms.MessageBox.Show(Resources.DialogNothingToFindText, Resources.ProgramName);
                return;
            }
            NotepadServices.Find(textBoxFind.Text, (checkBoxCase.Checked) ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Double-clicking the panel hides it, as the Find menu item does.
        /// </summary>
        private void panel1_DoubleClick(object sender, EventArgs e)
        {
            menuItemFind_Click(sender, e);
        }

        /// <summary>
        /// A search term is required, as for Find. When Replace All is checked, a confirmation with
        /// Cancel as the default button comes first, and declining it stops here.
        /// </summary>
        private void buttonReplace_Click(object sender, EventArgs e)
        {
            if (textBoxFind.TextLength < 1)
            {
                System.Windows.Forms.MessageBox.Show(Resources.DialogNothingToFindText, Resources.ProgramName);
                return;
            }

            if (checkBoxReplaceAll.Checked)
            {
                if (System.Windows.Forms.MessageBox.Show(
                    String.Format(Resources.DialogReplaceAllText, textBoxFind.Text, textBoxReplace.Text),
                    Resources.DialogReplaceAllTitle,
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2
                    ) == DialogResult.Cancel)
                    return;

                NotepadServices.ReplaceAll(
                    textBoxFind.Text,
                    textBoxReplace.Text,
                    (checkBoxCase.Checked) ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase
                );
            }
            else
            {
                NotepadServices.Replace(
                    textBoxFind.Text,
                    textBoxReplace.Text,
                    (checkBoxCase.Checked) ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase
                );
            }
        }

        /// <summary>
        /// Enter runs Find. Marking the key as handled stops the box from acting on it as well.
        /// </summary>
        private void textBoxFind_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                buttonFind_Click(sender, new EventArgs());
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs Replace, in the same way.
        /// </summary>
        private void textBoxReplace_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                buttonReplace_Click(sender, new EventArgs());
                e.Handled = true;
            }
        }
        #endregion

        #region Designer Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The File menu also holds Find and the Edit submenu. panel1 starts hidden, and both it
        /// and textBox1 dock to the top with panel1 above, so textBox1's height comes from
        /// repositionOnResize.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemFind = new System.Windows.Forms.MenuItem();
            this.menuItemEdit = new System.Windows.Forms.MenuItem();
            this.menuItemUndo = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItemCut = new System.Windows.Forms.MenuItem();
            this.menuItemCopy = new System.Windows.Forms.MenuItem();
            this.menuItemEditPaste = new System.Windows.Forms.MenuItem();
            this.menuItemClear = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
            this.menuItemInsertDate = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemNew = new System.Windows.Forms.MenuItem();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemFontNormal = new System.Windows.Forms.MenuItem();
            this.menuItemFontFixed = new System.Windows.Forms.MenuItem();
            this.menuItemWrap = new System.Windows.Forms.MenuItem();
            this.menuItemZoom = new System.Windows.Forms.MenuItem();
            this.menuItemZoomNormal = new System.Windows.Forms.MenuItem();
            this.menuItemMag2x = new System.Windows.Forms.MenuItem();
            this.menuItemMag4x = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBoxFind = new System.Windows.Forms.TextBox();
            this.textBoxReplace = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBoxReplaceAll = new System.Windows.Forms.CheckBox();
            this.checkBoxCase = new System.Windows.Forms.CheckBox();
            this.buttonReplace = new System.Windows.Forms.Button();
            this.buttonFind = new System.Windows.Forms.Button();
            this.menuItemZoom_p75 = new System.Windows.Forms.MenuItem();
            this.menuItemZoom_p50 = new System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.menuItemFind);
            this.menuItem1.MenuItems.Add(this.menuItemEdit);
            this.menuItem1.MenuItems.Add(this.menuItem6);
            this.menuItem1.MenuItems.Add(this.menuItemNew);
            this.menuItem1.MenuItems.Add(this.menuItemOpen);
            this.menuItem1.MenuItems.Add(this.menuItemSaveAs);
            this.menuItem1.MenuItems.Add(this.menuItemSave);
            this.menuItem1.Text = "&File";
            // 
            // menuItemFind
            // 
            this.menuItemFind.Text = "&Find";
            this.menuItemFind.Click += new System.EventHandler(this.menuItemFind_Click);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.MenuItems.Add(this.menuItemUndo);
            this.menuItemEdit.MenuItems.Add(this.menuItem15);
            this.menuItemEdit.MenuItems.Add(this.menuItemCut);
            this.menuItemEdit.MenuItems.Add(this.menuItemCopy);
            this.menuItemEdit.MenuItems.Add(this.menuItemEditPaste);
            this.menuItemEdit.MenuItems.Add(this.menuItemClear);
            this.menuItemEdit.MenuItems.Add(this.menuItem11);
            this.menuItemEdit.MenuItems.Add(this.menuItemSelectAll);
            this.menuItemEdit.MenuItems.Add(this.menuItemInsertDate);
            this.menuItemEdit.Text = "&Edit";
            this.menuItemEdit.Popup += new System.EventHandler(this.menuItemEdit_Popup);
            // 
            // menuItemUndo
            // 
            this.menuItemUndo.Text = "&Undo";
            this.menuItemUndo.Click += new System.EventHandler(this.menuItemUndo_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Text = "-";
            // 
            // menuItemCut
            // 
            this.menuItemCut.Text = "Cu&t";
            this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Text = "&Copy";
            this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
            // 
            // menuItemEditPaste
            // 
            this.menuItemEditPaste.Text = "&Paste";
            this.menuItemEditPaste.Click += new System.EventHandler(this.menuItemEditPaste_Click);
            // 
            // menuItemClear
            // 
            this.menuItemClear.Text = "Clear";
            this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Text = "-";
            // 
            // menuItemSelectAll
            // 
            this.menuItemSelectAll.Text = "Select All";
            this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
            // 
            // menuItemInsertDate
            // 
            this.menuItemInsertDate.Text = "Insert Date";
            this.menuItemInsertDate.Click += new System.EventHandler(this.menuItemInsertDate_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuItemNew
            // 
            this.menuItemNew.Text = "&New";
            this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Text = "&Open...";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemSaveAs
            // 
            this.menuItemSaveAs.Text = "Save &As...";
            this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Text = "&Save";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItemAbout);
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuItemWrap);
            this.menuItem2.MenuItems.Add(this.menuItemZoom);
            this.menuItem2.MenuItems.Add(this.menuItem8);
            this.menuItem2.MenuItems.Add(this.menuItemExit);
            this.menuItem2.Text = "&Menu";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Text = "&About";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // menuItem4
            // 
            this.menuItem4.MenuItems.Add(this.menuItemFontNormal);
            this.menuItem4.MenuItems.Add(this.menuItemFontFixed);
            this.menuItem4.Text = "&Font";
            // 
            // menuItemFontNormal
            // 
            this.menuItemFontNormal.Checked = true;
            this.menuItemFontNormal.Text = "&Normal";
            this.menuItemFontNormal.Click += new System.EventHandler(this.menuItemFontNormal_Click);
            // 
            // menuItemFontFixed
            // 
            this.menuItemFontFixed.Text = "&Fixed-width";
            this.menuItemFontFixed.Click += new System.EventHandler(this.menuItemFontFixed_Click);
            // 
            // menuItemWrap
            // 
            this.menuItemWrap.Checked = true;
            this.menuItemWrap.Text = "Word &Wrap";
            this.menuItemWrap.Click += new System.EventHandler(this.menuItemWrap_Click);
            // 
            // menuItemZoom
            // 
            this.menuItemZoom.MenuItems.Add(this.menuItemZoom_p50);
            this.menuItemZoom.MenuItems.Add(this.menuItemZoom_p75);
            this.menuItemZoom.MenuItems.Add(this.menuItemZoomNormal);
            this.menuItemZoom.MenuItems.Add(this.menuItemMag2x);
            this.menuItemZoom.MenuItems.Add(this.menuItemMag4x);
            this.menuItemZoom.Text = "&Zoom";
            // 
            // menuItemZoomNormal
            // 
            this.menuItemZoomNormal.Checked = true;
            this.menuItemZoomNormal.Text = "100%";
            this.menuItemZoomNormal.Click += new System.EventHandler(this.menuItemZoomNormal_Click);
            // 
            // menuItemMag2x
            // 
            this.menuItemMag2x.Text = "150%";
            this.menuItemMag2x.Click += new System.EventHandler(this.menuItemMag2x_Click);
            // 
            // menuItemMag4x
            // 
            this.menuItemMag4x.Text = "200%";
            this.menuItemMag4x.Click += new System.EventHandler(this.menuItemMag4x_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Text = "E&xit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.AcceptsTab = true;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBox1.HideSelection = false;
            this.textBox1.Location = new System.Drawing.Point(0, 91);
            this.textBox1.MaxLength = 0;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(240, 70);
            this.textBox1.TabIndex = 1;
            // 
            // textBoxFind
            // 
            this.textBoxFind.Location = new System.Drawing.Point(12, 12);
            this.textBoxFind.Name = "textBoxFind";
            this.textBoxFind.Size = new System.Drawing.Size(129, 21);
            this.textBoxFind.TabIndex = 2;
            this.textBoxFind.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxFind_KeyPress);
            // 
            // textBoxReplace
            // 
            this.textBoxReplace.Location = new System.Drawing.Point(12, 40);
            this.textBoxReplace.Name = "textBoxReplace";
            this.textBoxReplace.Size = new System.Drawing.Size(129, 21);
            this.textBoxReplace.TabIndex = 4;
            this.textBoxReplace.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxReplace_KeyPress);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBoxReplaceAll);
            this.panel1.Controls.Add(this.checkBoxCase);
            this.panel1.Controls.Add(this.buttonReplace);
            this.panel1.Controls.Add(this.buttonFind);
            this.panel1.Controls.Add(this.textBoxReplace);
            this.panel1.Controls.Add(this.textBoxFind);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 91);
            this.panel1.Visible = false;
            this.panel1.DoubleClick += new System.EventHandler(this.panel1_DoubleClick);
            // 
            // checkBoxReplaceAll
            // 
            this.checkBoxReplaceAll.Location = new System.Drawing.Point(111, 67);
            this.checkBoxReplaceAll.Name = "checkBoxReplaceAll";
            this.checkBoxReplaceAll.Size = new System.Drawing.Size(93, 20);
            this.checkBoxReplaceAll.TabIndex = 7;
            this.checkBoxReplaceAll.Text = "Replace All";
            // 
            // checkBoxCase
            // 
            this.checkBoxCase.Location = new System.Drawing.Point(12, 67);
            this.checkBoxCase.Name = "checkBoxCase";
            this.checkBoxCase.Size = new System.Drawing.Size(93, 20);
            this.checkBoxCase.TabIndex = 6;
            this.checkBoxCase.Text = "Match Case";
            // 
            // buttonReplace
            // 
            this.buttonReplace.Location = new System.Drawing.Point(147, 41);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new System.Drawing.Size(72, 22);
            this.buttonReplace.TabIndex = 5;
            this.buttonReplace.Text = "Replace";
            this.buttonReplace.Click += new System.EventHandler(this.buttonReplace_Click);
            // 
            // buttonFind
            // 
            this.buttonFind.Location = new System.Drawing.Point(147, 13);
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.Size = new System.Drawing.Size(72, 22);
            this.buttonFind.TabIndex = 3;
            this.buttonFind.Text = "Find";
            this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
            // 
            // menuItemZoom_p75
            // 
            this.menuItemZoom_p75.Text = "75%";
            this.menuItemZoom_p75.Click += new System.EventHandler(this.menuItemZoom_p75_Click);
            // 
            // menuItemZoom_p50
            // 
            this.menuItemZoom_p50.Text = "50%";
            this.menuItemZoom_p50.Click += new System.EventHandler(this.menuItemZoom_p50_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "Notepad";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region DllImport functions (for Pocket PC)
        [DllImport("aygshell.dll")]
        static extern int SHInitExtraControls();
        /// <summary>
        /// The returned handles are not stored, because a child window is destroyed along with its
        /// parent.
        /// </summary>
        [DllImport("coredll.dll")]
        static extern IntPtr CreateWindowEx(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);
        #endregion

        #endregion
    }
}
