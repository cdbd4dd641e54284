/*
 * Shows the top scores for the last game's board in a grid built in code, one fixed-height row per
 * score, and marks in blue every row whose seed equals the filter seed. On load it takes the
 * filter seed from the last game, sizes the list to the grid's height and queries
 * GameRankingRecords. The seed checkbox decides whether that seed restricts the query. Tapping a
 * row picks its seed, and Replay hands that seed to GameConfigure before going back. The last
 * game's own score is added as an extra bottom row when no listed record matched it and the filter
 * admits its seed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace BubbleBreaker
{
    public partial class RankingPage : PhoneApplicationPage
    {
        /// <summary>
        /// Used both to build rows and to map a tap's Y position back to a row index.
        /// </summary>
        private const int s_rowHeight = 50;
        private const int s_rowFontSize = 32;

        /// <summary>
        /// Number of rows that fit the grid, minus one; it is also the query limit.
        /// </summary>
        private int _maxRecords;

        /// <summary>
        /// True when UpdateRankingView appended the last game as an extra bottom row instead of
        /// labeling a listed record.
        /// </summary>
        private bool _overrideLastLine;

        List<GameRankRecord> _rankingRecords;
        /// <summary>
        /// Drives the checkbox caption, the row highlight and the seed filter; it stays -1 until
        /// the page loads.
        /// </summary>
        int _filterSeed;
        int _selectedRow = -1;

        // Constructor
        public RankingPage()
        {
            InitializeComponent();
            _filterSeed = -1;
        }

        /// <summary>
        /// Loaded can run again when the page is returned to, and this guard keeps the buttons from
        /// being added twice.
        /// </summary>
        bool _initiated = false;
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_initiated)
            {
                InitApplicationBar();

                _initiated = true;
            }

            // LastGame must be set before this page loads. Every load resets the filter to its
            // seed, dropping any seed picked by tapping.
            _filterSeed = GameRankingRecords.Instance.LastGame.Seed;

            // With a 500-pixel grid, 500 / 50 = 10, and minus one gives 9 records.
            _maxRecords = (int)(gridRankingItems.ActualHeight / s_rowHeight ) - 1;

            UpdateRankFilterString();

            UpdateGameRanking();
        }

        private void UpdateGameRanking()
        {
            // Only an explicit false passes -1; a null IsChecked still filters by _filterSeed.
            _rankingRecords = GameRankingRecords.Instance.GetTopRanking(GameRankingRecords.Instance.LastGame, cbSeed.IsChecked == false ? -1 : _filterSeed, _maxRecords);

            UpdateRankingView();
        }

        private void cbSeed_Unchecked(object sender, RoutedEventArgs e)
        {
            _selectedRow = -1;
            UpdateGameRanking();
        }

        private void cbSeed_Checked(object sender, RoutedEventArgs e)
        {
            _selectedRow = -1;
            UpdateGameRanking();
        }

        private void ApplicationBarIconButton_Click_Replay(object sender, EventArgs e)
        {
            GameConfigure.Instance.StartNewGame = true;
            // Hands the selected seed, or the last game's seed, to the page navigated back to.
            GameConfigure.Instance.StoredRandSeed = _filterSeed;

            this.NavigationService.GoBack();
        }

        private void ApplicationBarIconButton_Click_NewSpecific(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/NewGamePage.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click_NewRandom(object sender, EventArgs e)
        {
            GameConfigure.Instance.StartNewGame = true;
            // A fresh seed from 0 to 9999, unrelated to the filter seed.
            GameConfigure.Instance.StoredRandSeed = new Random().Next(GameConfigure.MaxRandSeed);

            // Navigates forward to the game page, so the ranking page stays on the back stack.
            this.NavigationService.Navigate(new Uri("/GamePage.xaml", UriKind.Relative));
        }

        private void gridRankingItems_Tap(object sender, GestureEventArgs e)
        {
            Point pt = e.GetPosition(gridRankingItems);
            // The cast applies to pt.Y, then integer division maps it to a row: Y = 130 gives row
            // 2 with 50-pixel rows.
            _selectedRow = (int)pt.Y/s_rowHeight;
            
            // When the bottom row was filled in for the last game rather than taken from the list,
            // a tap on or below it selects the last game's board. That row is the grid's last one,
            // whether or not the list filled the page.
            if ( _selectedRow >= gridRankingItems.RowDefinitions.Count - 1 && _overrideLastLine)
            {
                _filterSeed = GameRankingRecords.Instance.LastGame.Seed;
                // Clamping to the last row keeps the highlight on the appended entry.
                _selectedRow = gridRankingItems.RowDefinitions.Count - 1;
            }
            else
            {
                // A tap below the listed rows selects the last record.
                _selectedRow = _selectedRow >= _rankingRecords.Count ? _rankingRecords.Count - 1 : _selectedRow;
                _filterSeed = _rankingRecords[_selectedRow].Seed;
            }

            // The list is not queried again here, so with the box checked it keeps the old seed's
            // records until the box is toggled or the page reloads.
            UpdateRankFilterString();
            UpdateRankingView();
        }


        private void InitApplicationBar()
        {
            // Runs once per page instance because of the _initiated guard.
            ApplicationBar = new ApplicationBar();

            ApplicationBarIconButton btn = new ApplicationBarIconButton(new Uri("/Images/Replay.png", UriKind.Relative));
            btn.Text = TextStrings.RankingReplay;
            btn.Click += new EventHandler(ApplicationBarIconButton_Click_Replay);
            this.ApplicationBar.Buttons.Add(btn);

            btn = new ApplicationBarIconButton(new Uri("/Images/Add.png", UriKind.Relative));
            btn.Text = TextStrings.RankingNewRandomGame;
            btn.Click += new EventHandler(ApplicationBarIconButton_Click_NewRandom);
            this.ApplicationBar.Buttons.Add(btn);

            btn = new ApplicationBarIconButton(new Uri("/Images/AddSpecific.png", UriKind.Relative));
            btn.Text = TextStrings.RankingNewSpecificGame;
            btn.Click += new EventHandler(ApplicationBarIconButton_Click_NewSpecific);
            this.ApplicationBar.Buttons.Add(btn);
        }

        private void UpdateRankFilterString()
        {
            // The caption is the localized prefix followed directly by the seed number.
            cbSeed.Content = string.Format("{0}{1}",TextStrings.RankingFilterString,_filterSeed);
        }

        private void UpdateRankingView()
        {
            // Rows and children are rebuilt from scratch so that repeated calls do not stack rows.
            gridRankingItems.RowDefinitions.Clear();
            gridRankingItems.Children.Clear();

            int rowCount = 0;
            bool updateLastLine = false;
            BubbleBreakerGame game = GameRankingRecords.Instance.LastGame;
            foreach (GameRankRecord record in _rankingRecords)
            {
                string name = string.Empty;
                // Only the first record matching the last game's score and seed gets the LastScore
                // label; it may be an earlier game with the same result.
                if (record.Score == game.TotalScore && record.Seed == game.Seed && !updateLastLine)
                {
                    name = TextStrings.LastScore;
                    updateLastLine = true;
                }
                else
                {
                    name = record.Name;
                }

                AddRankingRow(rowCount, name, record.Score,_filterSeed == record.Seed);
                rowCount++;

                // Without a match, the loop stops one short to leave room for the appended
                // last-game row; with _maxRecords 9 it stops after 8 rows.
                if (rowCount == _maxRecords - 1 && !updateLastLine)
                {
                    // No take more records
                    break;
                }
            }

            _overrideLastLine = false;
            // Appended when the box is unchecked, or when it is checked and the filter is on the
            // last game's seed; a null IsChecked meets neither condition.
            if (!updateLastLine && ( cbSeed.IsChecked.GetValueOrDefault() && _filterSeed == game.Seed || cbSeed.IsChecked == false))
            {
               
                AddRankingRow(rowCount, TextStrings.LastScore, game.TotalScore, _filterSeed == game.Seed);
                _overrideLastLine = true;
            }
        }


        private void AddRankingRow(int rowCount, string name, int score, bool highlight)
        {

            // rowCount must equal the new row's index so that Grid.Row puts both text blocks on
            // it.
            RowDefinition rDef1 = new RowDefinition();
            rDef1.Height = new GridLength(s_rowHeight);
            gridRankingItems.RowDefinitions.Add(rDef1);

            // Each row gets a new brush, so recoloring it affects only this row.
            System.Windows.Media.SolidColorBrush rowBrush = new SolidColorBrush(Colors.White);
            if (highlight)
            {
                rowBrush.Color = Colors.Blue;
            }

            TextBlock tbName = new TextBlock();
            tbName.Text = name;
            tbName.HorizontalAlignment = HorizontalAlignment.Left;
            tbName.SetValue(Grid.RowProperty, rowCount);
            // Column 0 holds the left-aligned name and column 1 the right-aligned score.
            tbName.SetValue(Grid.ColumnProperty, 0);
            tbName.Margin = new Thickness(10, 0, 0, 0);
            tbName.FontSize = s_rowFontSize;
            tbName.Foreground = rowBrush;
            this.gridRankingItems.Children.Add(tbName);

            tbName = new TextBlock();
            tbName.Text = score.ToString();
            tbName.HorizontalAlignment = HorizontalAlignment.Right;
            tbName.SetValue(Grid.RowProperty, rowCount);
            tbName.SetValue(Grid.ColumnProperty, 1);
            tbName.Margin = new Thickness(0, 0, 10, 0);
            tbName.FontSize = s_rowFontSize;
            tbName.Foreground = rowBrush;
            this.gridRankingItems.Children.Add(tbName);
         }
    }
}
