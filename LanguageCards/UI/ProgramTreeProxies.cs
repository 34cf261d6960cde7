/*
 * Wraps the program, its runs and their games in objects the tree binds to. A program proxy holds
 * a decks level and a runs level, the runs level mirrors the program's runs as run proxies, and
 * each run proxy mirrors its run's games as game proxies. Each mirror is fully rebuilt whenever
 * its source collection raises CollectionChanged, so proxies are replaced rather than updated.
 */
using System.Collections.ObjectModel;

namespace LanguageCards.UI
{
	class GameProxy
	{
		public GameProxy(Game game, Run run)
		{
			this.Game = game;
			this.Run = run;
		}

		public Game Game { get; private set; }

		public Run Run { get; private set; }

		public bool IsCurrent
		{
			get
			{
				// Current means unfinished and last in its run; with three games, only the one at
				// index 2 can qualify.
				return !this.Game.IsFinished && this.Run.Games.IndexOf(this.Game) == this.Run.Games.Count - 1;
			}
		}
	}

	class RunProxy
	{
		public RunProxy(Run run)
		{
			this.Run = run;
			// Any change to the run's games rebuilds every game proxy. The runs level removes the
			// handler when it replaces this proxy.
			this.Run.Games.CollectionChanged += this.Games_CollectionChanged;

			this.Games = new ObservableCollection<GameProxy>();
			this.RefreshGameProxies();
		}

		internal void Games_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.RefreshGameProxies();
		}

		private void RefreshGameProxies()
		{
			this.Games.Clear();
			foreach (Game game in this.Run.Games)
				this.Games.Add(new GameProxy(game, this.Run));
		}

		public Run Run { get; private set; }

		public ObservableCollection<GameProxy> Games { get; private set; }

		public bool IsResumable
		{
			get
			{
				return !this.Run.IsFinished;
			}
		}
	}

	class ProgramLevel
	{
		public ProgramLevel(Program program, bool isRuns)
		{
			this.Program = program;
			this.IsRuns = isRuns;
			// Only the runs level fills Runs; for the decks level Runs stays null and Decks reads
			// straight from the program.
			if (this.IsRuns)
			{
				this.Program.Runs.CollectionChanged += delegate(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
				{
					this.RefreshRunProxies();
				};

				this.Runs = new ObservableCollection<RunProxy>();
				this.RefreshRunProxies();
			}
		}

		private void RefreshRunProxies()
		{
			// Unhooks the old proxies before clearing, so replaced proxies stop rebuilding on game
			// changes.
			foreach (RunProxy runProxy in this.Runs)
				runProxy.Run.Games.CollectionChanged -= runProxy.Games_CollectionChanged;
			this.Runs.Clear();
			foreach (Run run in this.Program.Runs)
				this.Runs.Add(new RunProxy(run));
		}

		public Program Program { get; private set; }

		public bool IsRuns { get; private set; }

		public ObservableCollection<RunProxy> Runs { get; private set; }

		public ObservableCollection<Deck> Decks
		{
			get
			{
				return this.Program.Decks;
			}
		}
	}

	class ProgramProxy
	{
		public ProgramProxy(Program program)
		{
			this.Program = program;
			this.ProgramLevels = new ObservableCollection<ProgramLevel>();
			// A null program gets no levels, since a runs level would dereference it.
			if (program != null)
			{
				this.ProgramLevels.Add(new ProgramLevel(program, false));
				this.ProgramLevels.Add(new ProgramLevel(program, true));
			}
		}

		public Program Program { get; private set; }

		public ObservableCollection<ProgramLevel> ProgramLevels { get; private set; }
	}

	class ProgramProxyCollection : ObservableCollection<ProgramProxy>
	{
	}
}
