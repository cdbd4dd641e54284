/*
 * Shows a BubbleBreakerGame as a grid of 40-pixel images and turns taps into game calls. A tap on
 * an unmarked cell selects its group through SelectCell, and a tap on a cell already marked
 * Selected or Connected removes that group. After each tap, UpdateBubbles redraws only the cells
 * whose value differs from _bubblesLast and dims the highlighted group. A finished game is
 * recorded before the ranking page opens, and the settings for a new game come from GameConfigure.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace BubbleBreaker
{
    public partial class GamePage : PhoneApplicationPage
    {
        /// <summary>
        /// Side of one bubble in pixels; both the grid sizing and the tap-to-cell conversion divide
        /// by it.
        /// </summary>
        private const int s_bubbleSize = 40;
        private const string s_sndBreak = @"Sound\Break.wav";
        private const string s_sndComplete = @"Sound\Complete.wav";
        private const string s_sndSelect = @"Sound\Select.wav";
        private const string s_sndNew = @"Sound\New.wav";

        private System.Windows.Controls.Image[,] _bubbleImages;
        /// <summary>
        /// The value last drawn in each cell, so UpdateBubbles can skip images that have not
        /// changed.
        /// </summary>
        private short[,] _bubblesLast;
        private BubbleBreakerGame _game;
        private ImageSource[] _bubbleImgSrcs;
        private ImageSource _bgImgSrc;
        private ImageBrush _maskBrush;
        private int _xCount;
        private int _yCount;
        /// <summary>
        /// Guards one-time setup, since Loaded can fire more than once for the same page.
        /// </summary>
        private bool _inited;
        /// <summary>
        /// Last tap in grid coordinates; UpdateInfoDisplay places the score popup beside it.
        /// </summary>
        private System.Windows.Point _ptLastTap;
        private ApplicationBarIconButton _undoButton;

        public GamePage()
        {
            InitializeComponent();
        }

        private void BubbleBreaker_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            RemoveNavigationHistory();
            if (!_inited)
            {
                InitGameResource();
                InitApplicationBar();
                _inited = true;
            }
            // A new board is built only while GameConfigure.StartNewGame is set; otherwise the
            // current game stays.
            if (GameConfigure.Instance.StartNewGame)
            {
                NewGame();
            }
        }

        private void gridGame_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            int x = 0;
            int y = 0;

            _ptLastTap = e.GetPosition(this.gridGame);
            // Converts pixels to a cell: a tap at (95, 130) gives column 2, row 3.
            x = (int)(_ptLastTap.X) / s_bubbleSize;
            y = (int)(_ptLastTap.Y) / s_bubbleSize;
            // A Selected or Connected mark means the previous tap already flood-filled this group,
            // so this tap removes it. A lone bubble is also marked Selected; RemoveBubblesFrom
            // then returns false and only clears the selection.
            if (_game.Masks[x,y] == CellState.Selected || _game.Masks[x,y] == CellState.Connected)
            {
                if (_game.RemoveBubblesFrom(x, y))
                {
                    Utility.Instance.PlaySound(s_sndBreak);
                }
            }
            else
            {
                _game.SelectCell(x, y);
                Utility.Instance.PlaySound(s_sndSelect);
            }
            UpdateBubbles();
            if (_game.IsCompleted)
            {
                OnGameDone();
            }
        }

        private void InitImageSources()
        {
            // The order fixes the colour of each index stored in the game's Bubbles array. There
            // are MaxBubbleCount entries, so a larger colour count would index past the array.
            _bubbleImgSrcs = new ImageSource[GameConfigure.MaxBubbleCount];
            _bubbleImgSrcs[0] = new BitmapImage(new Uri("Images/BubbleRed.png", UriKind.Relative));
            _bubbleImgSrcs[1] = new BitmapImage(new Uri("Images/BubbleGreen.png", UriKind.Relative));
            _bubbleImgSrcs[2] = new BitmapImage(new Uri("Images/BubbleBlack.png", UriKind.Relative));
            _bubbleImgSrcs[3] = new BitmapImage(new Uri("Images/BubbleOrange.png", UriKind.Relative));
            _bubbleImgSrcs[4] = new BitmapImage(new Uri("Images/BubbleBlue.png", UriKind.Relative));
            _bubbleImgSrcs[5] = new BitmapImage(new Uri("Images/BubblePurple.png", UriKind.Relative));
            _bgImgSrc = new BitmapImage(new Uri("Images/BubbleBg.png", UriKind.Relative));
            _maskBrush = new ImageBrush();
            _maskBrush.ImageSource = new BitmapImage(new Uri("Images/BubbleMask.png", UriKind.Relative));
        }

        private void InitGameResource()
        {
            // Cell counts come from the laid-out grid size, so a grid 480 pixels wide gives 12
            // columns. ActualWidth is known only after layout, which is why this setup runs from
            // Loaded.
            _xCount = (int)(gridGame.ActualWidth) / s_bubbleSize;
            _yCount = (int)(gridGame.ActualHeight) / s_bubbleSize;
            InitImageSources();
            for (int j = 0; j < _yCount; j++)
            {
                System.Windows.Controls.RowDefinition row = new System.Windows.Controls.RowDefinition();
                gridGame.RowDefinitions.Add(row);
            }
            for (int i = 0; i < _xCount; i++)
            {
                System.Windows.Controls.ColumnDefinition col = new System.Windows.Controls.ColumnDefinition();
                gridGame.ColumnDefinitions.Add(col);
            }
            _bubbleImages = new System.Windows.Controls.Image[_xCount, _yCount];
            _bubblesLast = new short[_xCount, _yCount];
            for (int i = 0; i < _xCount; i++)
            {
                for (int j = 0; j < _yCount; j++)
                {
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    // Column i and row j match the game's [x, y] indexing.
                    System.Windows.Controls.Grid.SetColumn(image, i);
                    System.Windows.Controls.Grid.SetRow(image, j);
                    image.Visibility = System.Windows.Visibility.Visible;
                    image.Width = s_bubbleSize;
                    image.Height = s_bubbleSize;
                    image.Opacity = 1;
                    _bubbleImages[i, j] = image;
                    gridGame.Children.Add(image);
                }
            }
            gridGame.Background = new SolidColorBrush(Colors.Black);
        }

        private void InitApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();
            _undoButton = new ApplicationBarIconButton(new Uri("/Images/Undo.png", UriKind.Relative));
            _undoButton.Text = TextStrings.GamePageUndo;
            _undoButton.Click += new EventHandler(ApplicationBarIconButton_Click);
            this.ApplicationBar.Buttons.Add(_undoButton);

            ApplicationBarMenuItem abm_newGame = new ApplicationBarMenuItem(TextStrings.GamePageNewSpecific);
            abm_newGame.Click += new EventHandler(abmNewGame_Click);
            this.ApplicationBar.MenuItems.Add(abm_newGame);

            ApplicationBarMenuItem abm_newRandomGame = new ApplicationBarMenuItem(TextStrings.GamePageNewRandom);
            abm_newRandomGame.Click += new EventHandler(abmNewRandomGame_Click);
            this.ApplicationBar.MenuItems.Add(abm_newRandomGame);
        }

        private void NewGame()
        {
            // The board size follows the page grid, and a stored seed replays the same board.
            _game = new BubbleBreakerGame(_xCount, _yCount, GameConfigure.Instance.BubbleCount, GameConfigure.Instance.StoredRandSeed);
            _game.InitBubbles();
            for (int i = 0; i < _xCount; i++)
            {
                for (int j = 0; j < _yCount; j++)
                {
                    _bubbleImages[i, j].Source = _bubbleImgSrcs[_game.Bubbles[i, j]];
                    // Syncing _bubblesLast here lets the next UpdateBubbles redraw only what a
                    // move changed.
                    _bubblesLast[i, j] = _game.Bubbles[i, j];
                }
            }
            UpdateGameSeed();
            UpdateInfoDisplay();
            Utility.Instance.PlaySound(s_sndNew);
        }

        private void UpdateBubbles()
        {
            for (int i = 0; i < _xCount; i++)
            {
                for (int j = 0; j < _yCount; j++)
                {
                    if (_bubblesLast[i, j] != _game.Bubbles[i, j])
                    {
                        _bubblesLast[i, j] = _game.Bubbles[i, j];
                        // Negative values mark empty cells, which show the background image.
                        if (_game.Bubbles[i, j] >= 0)
                        {
                            _bubbleImages[i, j].Source = _bubbleImgSrcs[_game.Bubbles[i, j]];
                        }
                        else
                        {
                            _bubbleImages[i, j].Source = _bgImgSrc;
                        }
                    }
                    if (_game.Masks[i, j] == CellState.Selected ||
                        _game.Masks[i, j] == CellState.Connected)
                    {
                        // SelectedScore is 0 for a lone bubble, so only groups of two or more are
                        // dimmed.
                        if (_game.SelectedScore > 0)
                        {
                            _bubbleImages[i, j].Opacity = 0.5;
                        }
                        else
                        {
                            _bubbleImages[i, j].Opacity = 1;
                        }
                    }
                    else
                    {
                        _bubbleImages[i, j].Opacity = 1;
                    }
                }
            }
            UpdateInfoDisplay();
        }

        private void UpdateInfoDisplay()
        {
            tbTotalScore.Text = string.Format("{0}", _game.TotalScore);
            if (_game.SelectedScore > 0)
            {
                tbSelectedScore.Text = string.Format("{0}", _game.SelectedScore);
                // Refreshes layout before bdrSelectedScore.ActualWidth is read, so the width
                // reflects the new score text.
                tbSelectedScore.UpdateLayout();
                // The left edge sits one cell right of the tapped cell, and the top lines up with
                // its row; a tap at (95, 130) gives 120 and 120.
                int nLeft = ((int)(_ptLastTap.X) / s_bubbleSize + 1) * s_bubbleSize;
                int nTop = (int)(_ptLastTap.Y) / s_bubbleSize * s_bubbleSize;
                if (nLeft + bdrSelectedScore.ActualWidth > this.ActualWidth)
                {
                    // Moves the popup left in whole cells until it fits. Example: with nLeft 480,
                    // a popup 100 wide and a page 480 wide, the overflow is 100, and 100 / 40 + 1
                    // = 3 cells, so nLeft becomes 360.
                    nLeft -= ((int)(nLeft + bdrSelectedScore.ActualWidth - this.ActualWidth) / s_bubbleSize + 1) * s_bubbleSize;
                }
                bdrSelectedScore.Margin = new System.Windows.Thickness(nLeft, nTop, 5, 5);
                bdrSelectedScore.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                bdrSelectedScore.Visibility = System.Windows.Visibility.Collapsed;
            }
            _undoButton.IsEnabled = _game.CanBack;
        }

        private void UpdateGameSeed()
        {
            // Pads to at least four digits, so seed 42 shows as 0042.
            tbSeed.Text = string.Format("{0:0000}", _game.Seed);
        }

        private void OnGameDone()
        {
            GameRankingRecords.Instance.SaveRecord(_game);
            // Left for the ranking page to read.
            GameRankingRecords.Instance.LastGame = _game;
            Utility.Instance.PlaySound(s_sndComplete);
            NavigationService.Navigate(new System.Uri("/RankingPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            if (!_game.IsCompleted)
            {
                _game.Back();
                UpdateBubbles();
            }
        }
        private void abmNewGame_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/NewGamePage.xaml", UriKind.Relative));
        }

        private void abmNewRandomGame_Click(object sender, EventArgs e)
        {
            // The seed falls in the range 0 to MaxRandSeed - 1, matching the range the seed box
            // accepts. Storing it in GameConfigure lets the new-game page offer it again.
            GameConfigure.Instance.StoredRandSeed = (new Random()).Next(GameConfigure.MaxRandSeed);
            NewGame();
        }

        private void RemoveNavigationHistory()
        {
            // Emptying the back stack means the Back key does not return to pages visited before
            // this one.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
        }

        private void BubbleBreaker_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the application bar is hidden, the first Back press only shows it and cancels
            // the navigation.
            if (!this.ApplicationBar.IsVisible)
            {
                this.ApplicationBar.IsVisible = true;
                e.Cancel = true;
            }
        }
    }
}
