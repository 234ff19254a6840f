using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace snmp_import
{
    /// <summary>
    /// TreeView with partially selected parent nodes support 
    /// </summary>
    class MyTreeView : TreeView
    {
        /// <summary>
        /// Used to send WM_PRINT so a control draws itself into a device context it does not own.
        /// </summary>
        [DllImport("USER32.DLL")]
        static extern int SendMessage(IntPtr hWnd,
                int Msg, IntPtr wParam, int lParam);

        const int WM_PRINT = 0x0317;
        const int PRF_CLIENT = 0x00000004; // Draw the window's client area
        const int PRF_CHILDREN = 0x00000010; // Draw all visible child windows
        const int PRF_NON_CLIENT = 0x00000002; // Draw the window's non-client area

        // Straightforward: flags to fully print TreeView control.
        const int COMBINED_PRINTFLAGS = PRF_NON_CLIENT | PRF_CLIENT | PRF_CHILDREN;

        private System.Collections.Generic.List<TreeNode> IndeterminatedNodes = new System.Collections.Generic.List<System.Windows.Forms.TreeNode>();
        private Graphics mGraphics;

        Image IndeterminatedImage;

        /// <summary>
        /// The indeterminate checkbox image is built once here and reused for every paint.
        /// </summary>
        public MyTreeView()
            : base()
        {
            IndeterminatedImage = GetCheckBoxIm(CheckState.Indeterminate);
        }

        public Image GetCheckBoxIm(CheckState state)
        {
            // The checkbox is never shown; it only serves as a template that paints itself into a
            // 16x16 bitmap.
            CheckBox CheckerBox = new CheckBox()
            {
                FlatStyle = FlatStyle.System,
                Text = "",
                Width = 16,
                Height = 16,
                CheckState = state,
                UseVisualStyleBackColor = false,
                BackColor = Color.White
            };

            Bitmap CheckBoxImage = new Bitmap(16, 16);
            Graphics g = Graphics.FromImage(CheckBoxImage);
            PaintControl(g, CheckerBox);
            g.Dispose();
            CheckerBox.Dispose();
            return CheckBoxImage;
        }

        public static void PaintControl(Graphics graphics,Control control)
        {
            // Reading Handle forces the window to be created, which WM_PRINT needs before it can
            // paint anything.
            IntPtr h       = control.Handle;
            IntPtr hdc     = graphics.GetHdc();

            // The device context must be released before the Graphics object can be used or
            // disposed again.
            SendMessage(h,WM_PRINT,hdc,COMBINED_PRINTFLAGS);
            graphics.ReleaseHdc(hdc);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Kept until the handle is created again and used in WndProc to draw over the already
            // painted tree.
            mGraphics?.Dispose();
            mGraphics = this.CreateGraphics();
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Normal drawing still happens; this override only records which nodes need the extra
            // box.
            e.DrawDefault = true;

            // Children with image indexes 2, 3, 4 or 6 are not counted as files.
            if (e.Node.Nodes.Count > 1) //don't check if node has 1 child or less
            {
                //if node not an separator folder
                bool siblinghasChecked = false;
                bool allSibblingsChecked = true;
                int nbfilesinfolder = 0;
                foreach (TreeNode node in e.Node.Nodes)
                    if ((node.ImageIndex != 2) && (node.ImageIndex != 3) && (node.ImageIndex != 4) && (node.ImageIndex != 6))
                    {
                        nbfilesinfolder++;
                        if (node.Checked)
                            siblinghasChecked = true;
                        else
                            allSibblingsChecked = false;
                    }
                // A folder with a single counted file that is ticked is still marked partly
                // selected.
                if (siblinghasChecked == true)
                    if ((!allSibblingsChecked) || (nbfilesinfolder == 1)) //not all children checked or only one file in folder
                    {
                        //add the node and it's parents to indeterminated nodes
                        IndeterminatedNodes.Add(e.Node);
                        // Every ancestor is also marked, so a node can appear in the list more
                        // than once.
                        TreeNode parent = e.Node.Parent;
                        while (parent != null)
                        {
                            IndeterminatedNodes.Add(parent);
                            parent = parent.Parent;
                        }
                    }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The default paint runs first so the image is drawn on top of the normal checkbox.
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case 0xF: //WM_PAINT
                    foreach (TreeNode tn in IndeterminatedNodes)
                    {
                        // The box sits 38 pixels left of the label, 22 for the icon and 16 for the
                        // checkbox, and 1 pixel lower.
                        mGraphics.DrawImage(IndeterminatedImage, tn.Bounds.Location.X - 22 - 16, tn.Bounds.Location.Y + 1);
                    }
                    // Nodes are collected again during the next draw, so the list is cleared after
                    // every paint.
                    IndeterminatedNodes.Clear();
                    break;
             }
        }
    }
} 
