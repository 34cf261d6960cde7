namespace LanguageCards.UI
{
	partial class ProgramTreeView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramTreeView));
			this.programTree = new System.Windows.Forms.TreeView();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// programTree
			// 
			this.programTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.programTree.ImageIndex = 0;
			this.programTree.ImageList = this.images;
			this.programTree.Location = new System.Drawing.Point(0, 0);
			this.programTree.Name = "programTree";
			this.programTree.SelectedImageIndex = 0;
			this.programTree.ShowRootLines = false;
			this.programTree.Size = new System.Drawing.Size(212, 247);
			this.programTree.TabIndex = 0;
			this.programTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.programTree_AfterSelect);
			// 
			// images
			// 
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Black;
			this.images.Images.SetKeyName(0, "folder.bmp");
			this.images.Images.SetKeyName(1, "Game.png");
			this.images.Images.SetKeyName(2, "Deck.png");
			this.images.Images.SetKeyName(3, "Run.png");
			this.images.Images.SetKeyName(4, "Program.png");
			// 
			// ProgramTreeView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.programTree);
			this.Name = "ProgramTreeView";
			this.Size = new System.Drawing.Size(212, 247);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TreeView programTree;
		private System.Windows.Forms.ImageList images;
	}
}
