using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace LanguageCards.UI
{
	/// <summary>
	/// This class displays information about the program as a TreeView.
	/// </summary>
	public partial class ProgramTreeView : UserControl
	{
		private const string RunsNodeLabel = "Runs";
		private const string DecksNodeLabel = "Decks";

		private Program program;

		System.Windows.Forms.TreeNode runsNode;
		System.Windows.Forms.TreeNode decksNode;

		public ProgramTreeView()
		{
			// Required when using the Visual Studio Windows.Forms designer
			InitializeComponent();
		}

		/// <summary>
		/// Refreshes the tree using the specified program object.  The caller is responsible
		/// for loading the specified program.
		/// </summary>
		[Browsable(false)]
		public Program Program
		{
			set
			{
				this.program = value;
				// Setting the same program again still rebuilds the whole tree.
				RefreshTree();
			}

			get
			{
				return this.program;
			}
		}

		/// <summary>
		/// Refreshes the program tree.
		/// </summary>
		public void RefreshTree()
		{
			// Refresh the tree
			this.programTree.Nodes.Clear();
			// A null program leaves the tree empty and the folder node fields pointing at nodes
			// from any earlier tree.
			if (this.program != null)
			{
				TreeNode rootNode = this.programTree.Nodes.Add(this.program.Name);
				rootNode.Tag = this.program;
				// Image indexes follow the list set up in the designer: 4 program, 2 deck, 3 run,
				// 1 game; folders fall back to the tree default of 0.
				rootNode.ImageIndex = 4;
				rootNode.SelectedImageIndex = 4;

				this.decksNode = rootNode.Nodes.Add(DecksNodeLabel);
				// Both folder nodes carry the program as their tag, so SelectedLevel tells them
				// apart by node reference, not by tag.
				this.decksNode.Tag = this.program;

				this.runsNode = rootNode.Nodes.Add(RunsNodeLabel);
				this.runsNode.Tag = this.program;

				foreach (Deck deck in this.program.Decks)
				{
					TreeNode deckNode = this.decksNode.Nodes.Add(deck.Name);
					deckNode.Tag = deck;
					deckNode.ImageIndex = 2;
					deckNode.SelectedImageIndex = 2;
				}

				foreach (Run run in this.program.Runs)
				{
					TreeNode runNode = this.runsNode.Nodes.Add(run.Name);
					runNode.Tag = run;
					runNode.ImageIndex = 3;
					runNode.SelectedImageIndex = 3;

					foreach (Game game in run.Games)
					{
						TreeNode gameNode = runNode.Nodes.Add(game.Name);
						gameNode.Tag = game;
						gameNode.ImageIndex = 1;
						gameNode.SelectedImageIndex = 1;
					}
				}

				rootNode.ExpandAll();
				// Selecting the root raises AfterSelect, so listeners hear about each rebuild.
				this.programTree.SelectedNode = rootNode;
			}
		}

		/// <summary>
		/// Gets the currently selected run, or null if no run or no program is loaded.
		/// </summary>
		[Browsable(false)]
		public Run SelectedRun
		{
			get
			{
				if (this.SelectedRunNode != null)
					return (Run)this.SelectedRunNode.Tag;
				else
					return null;
			}
		}

		/// <summary>
		/// Gets the currently selected run node, or null if no run is selected.
		/// </summary>
		private TreeNode SelectedRunNode
		{
			get
			{
				if (this.programTree.SelectedNode != null)
				{

					// Selecting a game counts as selecting its run, because the game node's parent
					// is the run node.
					if (this.programTree.SelectedNode.Tag is Run)
						return this.programTree.SelectedNode;
					else if (this.programTree.SelectedNode.Tag is Game)
						return this.programTree.SelectedNode.Parent;
					else
						return null;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// Gets the currently selected game, or null if no game or no program is loaded.
		/// </summary>
		[Browsable(false)]
		public Game SelectedGame
		{
			get
			{
				if (this.SelectedGameNode != null)
					return (Game)this.SelectedGameNode.Tag;
				else
					return null;
			}
		}

		/// <summary>
		/// Gets the currently selected game node, or null if no game is selected.
		/// </summary>
		private TreeNode SelectedGameNode
		{
			get
			{
				if (this.programTree.SelectedNode != null && this.programTree.SelectedNode.Tag is Game)
					return this.programTree.SelectedNode;
				else
					return null;
			}
		}

		/// <summary>
		/// Gets the currently selected deck, or null if no deck or no program is loaded.
		/// </summary>
		[Browsable(false)]
		public Deck SelectedDeck
		{
			get
			{
				if (this.programTree.SelectedNode != null)
					return this.programTree.SelectedNode.Tag as Deck;
				else
					return null;
			}
		}

		/// <summary>
		/// Occurs after a program item has been selected.
		/// </summary>
		public event EventHandler<AfterSelectProgramItemEventArgs> AfterSelectProgramItem;

		private void programTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// With no subscribers no arguments are built.
			if (this.AfterSelectProgramItem == null)
				return;

			AfterSelectProgramItemEventArgs args;
			if (this.programTree.SelectedNode == null)
			{
				args = new AfterSelectProgramItemEventArgs(null, null);
			}
			else
			{
				// The order of the checks must stay in step with SelectedLevel; a program tag is
				// the fallback there, so the cast to Program holds for the root node.
				ProgramItemType? level = this.SelectedLevel;
				if (level == ProgramItemType.Program)
					args = new AfterSelectProgramItemEventArgs(ProgramItemType.Program, (Program)this.programTree.SelectedNode.Tag);
				else if (level == ProgramItemType.Run)
					args = new AfterSelectProgramItemEventArgs(ProgramItemType.Run, this.SelectedRun);
				else if (level == ProgramItemType.Game)
					args = new AfterSelectProgramItemEventArgs(ProgramItemType.Game, this.SelectedGame);
				else if (level == ProgramItemType.Deck)
					args = new AfterSelectProgramItemEventArgs(ProgramItemType.Deck, this.SelectedDeck);
				else if (level == ProgramItemType.RunsFolder || level == ProgramItemType.DecksFolder)
					args = new AfterSelectProgramItemEventArgs(this.SelectedLevel, null);
				else
					throw new InvalidOperationException("Invalid program item type.");
			}

			this.AfterSelectProgramItem(this, args);
		}

		/// <summary>
		/// Gets or sets the context menu for the program tree.
		/// </summary>
		[Browsable(false)]
		public override ContextMenu ContextMenu
		{
			get
			{
				return this.programTree.ContextMenu;
			}
			
			set
			{
				this.programTree.ContextMenu = value;
			}
		}

		/// <summary>
		/// Gets or sets the context menu strip for the program tree.
		/// </summary>
		[Browsable(false)]
		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return this.programTree.ContextMenuStrip;
			}
			
			set
			{
				this.programTree.ContextMenuStrip = value;
			}
		}

		/// <summary>
		/// Gets a value indicating which level of the program tree is currently selected.
		/// </summary>
		[Browsable(false)]
		public ProgramItemType? SelectedLevel
		{
			get
			{
				if (this.programTree.SelectedNode != null)
				{
					// Folder nodes are tested before tags because their tags are the program,
					// which would otherwise fall through as Program.
					if (this.programTree.SelectedNode == this.runsNode)
						return ProgramItemType.RunsFolder;
					else if (this.programTree.SelectedNode == this.decksNode)
						return ProgramItemType.DecksFolder;
					else if (this.programTree.SelectedNode.Tag is Run)
						return ProgramItemType.Run;
					else if (this.programTree.SelectedNode.Tag is Game)
						return ProgramItemType.Game;
					else if (this.programTree.SelectedNode.Tag is Deck)
						return ProgramItemType.Deck;
					else
						return ProgramItemType.Program;
				}
				else
					return null;
			}
		}
	}
}
