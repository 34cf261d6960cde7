/*
 * Shows a program's decks and runs in two expanders, each bound to a ProgramLevelViewModel, and
 * passes the user's commands on to an IProgramManager. Setting Program builds a decks-level and a
 * runs-level model, or installs the shared Null model and hides the control. The runs level keeps
 * one RunViewModel per run, and each of those one GameViewModel per game, rebuilding the lists
 * whenever the underlying collections change. Expanded state is stored on Program and Run, and
 * opening one expander or run closes its siblings, while the code-behind reorders the dock panel
 * to match.
 */
namespace LanguageCards.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using IxdaLix.WPF;
    using IxdaLix.Controls;

    /// <summary>
    /// Interaction logic for ProgramTree.xaml
    /// </summary>
    public partial class ProgramTree : UserControl
    {
        public Program Program
        {
            get { return program; }
            set 
            { 
                // Assigning the same instance again does nothing, so the level models are rebuilt
                // only when a different program arrives.
                if (program != value)
                {
                    program = value;
                    if (value == null)
                    {
                        DecksProgramLevel = ProgramLevelViewModel.Null;
                        RunsProgramLevel = ProgramLevelViewModel.Null;
                        Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The flag picks the decks or the runs view of the same program; the tree
                        // is passed so that each level can collapse the other.
                        DecksProgramLevel = new ProgramLevelViewModel(program, false, this);
                        RunsProgramLevel = new ProgramLevelViewModel(program, true, this);
                        this.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        Program program;

        /// <summary>
        /// Kept as the expander's DataContext rather than in a field, so bindings inside the
        /// expander read it directly.
        /// </summary>
        internal ProgramLevelViewModel DecksProgramLevel
        {
            get { return (ProgramLevelViewModel)decksExpander.DataContext; }
            set { decksExpander.DataContext = value; }
        }

        internal ProgramLevelViewModel RunsProgramLevel
        {
            get { return (ProgramLevelViewModel)runsExpander.DataContext; }
            set { runsExpander.DataContext = value; }
        }

        /// <summary>
        /// Must be set before any button is used, since every handler calls it without a null
        /// check.
        /// </summary>
        public IProgramManager ProgramManager { get; set; }
        readonly LoadDeck loadDeck = new LoadDeck();

        public ProgramTree()
        {
            InitializeComponent();
            DecksProgramLevel = ProgramLevelViewModel.Null;
            RunsProgramLevel = ProgramLevelViewModel.Null;
            this.Visibility = Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The load handler is attached only when at least one shared-deck menu item was
            // inserted; with none, the button is disabled instead.
            if (loadDeck.InsertSharedDeckMenuItems(addSharedDeck.DropDown, null).Length > 0)
            {
                loadDeck.LoadDeckFromFile += delegate(object sender2, LoadDeckEventArgs e2) { ProgramManager.AddDeck(e2.DeckFileName); };
            }
            else
            {
                addSharedDeck.IsEnabled = false;
            }
        }

        private void addDeck_Click(object sender, RoutedEventArgs e)
        {
            ProgramManager.AddDeck();
        }

        private void addNewRun_Click(object sender, RoutedEventArgs e)
        {
            // A null run means nothing was created; otherwise the new run is started at once, with
            // no view model to refresh.
            Run run = ProgramManager.NewRun();
            if (run != null)
            {
                ContinueRun(run, null);
            }
        }

        private void deckLookUp_Click(object sender, RoutedEventArgs e)
        {
            Deck deck = WPFUtility.GetDataContext<Deck>(sender);
            ProgramManager.BrowseDeck(deck);
        }

        private void gameLookUp_Click(object sender, RoutedEventArgs e)
        {
            RunViewModel runViewModel = ((FrameworkElement)sender).GetDataContext<RunViewModel>();
            ProgramManager.BrowseDeck(runViewModel.Run);
        }

        private void gameStatistics_Click(object sender, RoutedEventArgs e)
        {
            RunViewModel runViewModel = ((FrameworkElement)sender).GetDataContext<RunViewModel>();
            ProgramManager.ShowStatistics(runViewModel.Run);
        }

        private void continue_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in either a game row or a run row, so the data context is a
            // GameViewModel or a RunViewModel; any other type fails the cast.
            object dataContext = WPFUtility.GetDataContext<Object>(sender);
            if (dataContext is GameViewModel)
            {
                GameViewModel gameModel = (GameViewModel)dataContext;
                ContinueRun(gameModel.RunViewModel.Run, gameModel.RunViewModel);
            }
            else
            {
                RunViewModel runModel = (RunViewModel)dataContext;
                ContinueRun(runModel.Run, runModel);
            }
        }

        /// <summary>
        /// An unfinished run is resumed and a finished one gets a new game. IsResumable is then
        /// re-raised so the row's resume control follows the run's new state.
        /// </summary>
        private void ContinueRun(Run run, RunViewModel runViewModel)
        {
            if (!run.IsFinished)
	        {
                ProgramManager.ResumePlay(run);
	        }
            else
            {
                ProgramManager.NewGame(run);
            }

            if (runViewModel != null)
            {
                runViewModel.UpdateStatus();
            }
        }

        private void importDeck_Click(object sender, RoutedEventArgs e)
        {
            ProgramManager.ImportDeck();
        }

        private void gameRevise_Click(object sender, RoutedEventArgs e)
        {
            RunViewModel runViewModel = ((FrameworkElement)sender).GetDataContext<RunViewModel>();
            ProgramManager.Revise(runViewModel.Run);
        }

        private void deckRevise_Click(object sender, RoutedEventArgs e)
        {
            Deck deck = WPFUtility.GetDataContext<Deck>(sender);
            ProgramManager.Revise(deck);
        }

        private void runHelp_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(Messages.RunInfoMessage, "Runs", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void startNewGame_Click(object sender, RoutedEventArgs e)
        {
            object dataContext = WPFUtility.GetDataContext<Object>(sender);

            RunViewModel runViewModel;
            if (dataContext is GameViewModel)
            {
                GameViewModel gameModel = (GameViewModel)dataContext;
                runViewModel = gameModel.RunViewModel;
            }
            else
            {
                runViewModel = (RunViewModel)dataContext;
            }

            // A null game means none was started, and nothing further happens.
            Game game = ProgramManager.NewGame(runViewModel.Run);

            if (game != null)
            {
                ContinueRun(runViewModel.Run, runViewModel);
            }
        }

        /// <summary>
        /// Docking runs to the bottom and moving decks to the end of the children leaves the decks
        /// expander the space above the runs expander.
        /// </summary>
        private void ExpandDecks()
        {
            DockPanel.SetDock(runsExpander, Dock.Bottom);
            dockPanel.Children.Remove(decksExpander);
            dockPanel.Children.Add(decksExpander);
        }

        private void CollapseDecks()
        {
            // Inserting at index 1 puts decks back right after the panel's first child, so the
            // panel must keep a child ahead of it; both expanders then stack from the top.
            dockPanel.Children.Remove(decksExpander);
            dockPanel.Children.Insert(1, decksExpander);
            DockPanel.SetDock(decksExpander, Dock.Top);
            DockPanel.SetDock(runsExpander, Dock.Top);
        }

        private void decksExpander_Expanded(object sender, RoutedEventArgs e)
        {
            ExpandDecks();
        }

        private void decksExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            CollapseDecks();
        }

        /// <summary>
        /// Opening runs closes the decks level through its view model, so the collapsed-decks
        /// layout applies.
        /// </summary>
        private void runsExpander_Expanded(object sender, RoutedEventArgs e)
        {
            CollapseDecks();
        }

        private void runsExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            CollapseDecks();
        }

        private void runHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RunViewModel runViewModel = ((FrameworkElement)sender).GetDataContext<RunViewModel>();
            // The toggle goes through the view model, which also closes every other run when this
            // one opens.
            runViewModel.IsExpanded = !runViewModel.IsExpanded;
        }

        /// <summary>
        /// The sender is cast to TreeViewItem, so this handler only fits a style for tree view
        /// items.
        /// </summary>
        private void runContainerStyle_Expanded(object sender, RoutedEventArgs e)
        {
            ((TreeViewItem)sender).BringIntoView();
        }
    }

    class GameViewModel
    {
        public GameViewModel(Game game, RunViewModel runViewModel)
        {
            Game = game;
            RunViewModel = runViewModel;
        }

        public Game Game { get; private set; }
        public RunViewModel RunViewModel { get; private set; }
        public bool IsCurrent
        {
            // IndexOf returns -1 for a missing game, so with an empty game list (Count - 1 == -1)
            // this reports true; otherwise only the last game is current.
            get { return RunViewModel.Run.Games.IndexOf(Game) == RunViewModel.Run.Games.Count - 1; }
        }

        GameStatistics statistics;

        public GameStatistics Statistics
        {
            get
            {
                // Created on first read and reused afterwards; a null Game leaves it null.
                if (statistics == null && Game != null)
                {
                    statistics = new GameStatistics(Game);
                }

                return statistics;
            }
        }
    }

    class RunViewModel : INotifyPropertyChanged
    {
        public RunViewModel(Run run, ProgramLevelViewModel runsLevel)
        {
            RunsLevel = runsLevel;
            Run = run;
            // ProgramLevelViewModel removes this subscription through the internal
            // Games_CollectionChanged when it discards this view model.
            Run.Games.CollectionChanged += Games_CollectionChanged;
            GameViewModels = new ObservableCollection<GameViewModel>();
            RefreshGameViewModels();
        }

        private void RefreshGameViewModels()
        {
            GameViewModels.Clear();
            foreach (Game game in Run.Games)
            {
                GameViewModels.Add(new GameViewModel(game, this));
            }
        }

        internal void Games_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, even a single addition, rebuilds every GameViewModel, so their cached
            // statistics are recomputed on next read.
            RefreshGameViewModels();
            OnPropertyChanged("SummaryText");
        }

        public Run Run { get; private set; }
        public ProgramLevelViewModel RunsLevel { get; private set; }
        public ObservableCollection<GameViewModel> GameViewModels { get; private set; }

        public bool IsResumable
        {
            get { return !Run.IsFinished; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsExpanded
        {
            // The flag lives on the Run, so it survives when the runs level rebuilds its view
            // models.
            get { return Run.IsExpanded; }
            set
            {
                if (Run.IsExpanded != value)
                {
                    Run.IsExpanded = value;
                    if (value)
                    {
                        // Opening one run closes the others. The nested set with false returns at
                        // once for runs already closed, so each run that actually closes raises
                        // one change.
                        foreach (RunViewModel runViewModel in RunsLevel.Runs)
                        {
                            if (runViewModel != this)
                            {
                                runViewModel.IsExpanded = false;
                            }
                        }
                    }
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public string SummaryText
        {
            get
            {
                int count = GameViewModels.Count;
                // Only counts above one use the plural, so zero reads "0 game.".
                return count > 1 ? String.Format("{0} games.", count) : String.Format("{0} game.", count);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void UpdateStatus()
        {
	        // IsResumable is computed from Run.IsFinished on each read, so it has to be
	        // re-announced after the tree has resumed or extended the run.
	        OnPropertyChanged("IsResumable");
        }
    }

    class ProgramLevelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared placeholder for both expanders when no program is set. Program and Runs stay
        /// null, so every visibility reads Collapsed and IsExpanded reads false.
        /// </summary>
        private static readonly ProgramLevelViewModel nullModel = new ProgramLevelViewModel();

        ProgramLevelViewModel()
        {
        }

        public ProgramLevelViewModel(Program program, bool isRuns, ProgramTree programTree)
        {
            Program = program;
            IsRuns = isRuns;
            ProgramTree = programTree;
            Runs = new ObservableCollection<RunViewModel>();
            // Only the runs level tracks runs. The decks level leaves Runs empty and, when decks
            // change, only re-announces its two visibility properties.
            if (IsRuns)
            {
                Program.Runs.CollectionChanged += Runs_CollectionChanged;
                RefreshRunViewModels();
            }
            else
            {
                Program.Decks.CollectionChanged += Decks_CollectionChanged;
            }
        }

        public static ProgramLevelViewModel Null
        {
            get { return nullModel; }
        }

        void Decks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("DecksVisible");
            OnPropertyChanged("NoDecksVisible");
        }

        /// <summary>
        /// Any change rebuilds the whole list; both visibilities are then re-announced because the
        /// count may have crossed zero.
        /// </summary>
        void Runs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshRunViewModels();
            OnPropertyChanged("RunsVisible");
            OnPropertyChanged("NoRunsVisible");
        }

        private void RefreshRunViewModels()
        {
            // The view models replaced here stop following their runs' games.
            foreach (RunViewModel runViewModel in Runs)
                runViewModel.Run.Games.CollectionChanged -= runViewModel.Games_CollectionChanged;
            Runs.Clear();
            foreach (Run run in Program.Runs)
            {
                Runs.Add(new RunViewModel(run, this));
            }
        }

        public Program Program { get; private set; }
        public ProgramTree ProgramTree { get; private set; }
        public bool IsRuns { get; private set; }
        public ObservableCollection<RunViewModel> Runs { get; private set; }

        public Visibility RunsVisible
        {
            get
            {
                return Runs != null && Runs.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility NoRunsVisible
        {
            get
            {
                return Runs != null && Runs.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ObservableCollection<Deck> Decks
        {
            get { return Program == null ? null : Program.Decks; }
        }

        public Visibility DecksVisible
        {
            get
            {
                return Decks != null && Decks.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility NoDecksVisible
        {
            get
            {
                return Decks != null && Decks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsExpanded
        {
            get
            {
                return Program == null ? false : (IsRuns ? Program.IsRunsExpanded : Program.IsDecksExpanded);
            }
            set
            {
                // Opening one level closes the other through the tree's other DataContext. The
                // nested set with false does nothing when that level is already closed and never
                // opens anything, so the calls do not bounce back.
                if (IsExpanded != value)
                {
                    if (IsRuns)
                    {
                        Program.IsRunsExpanded = value;
                        if (value)
                        {
                            ProgramTree.DecksProgramLevel.IsExpanded = false;
                        }
                    }
                    else
                    {
                        Program.IsDecksExpanded = value;
                        if (value)
                        {
                            ProgramTree.RunsProgramLevel.IsExpanded = false;
                        }
                    }
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    class RunsContainerStyleSelector : StyleSelector 
    { 
        public override Style SelectStyle(object item, DependencyObject container) 
        {
            FrameworkElement element = (FrameworkElement)container;
            // Run items get runContainerStyle and all other items gameContainerStyle;
            // TryFindResource returns null for a missing key, leaving the container's default
            // style.
            return item is RunViewModel ? (Style)element.TryFindResource("runContainerStyle") : (Style)element.TryFindResource("gameContainerStyle"); 
        } 
    }
}
