/*
 * Lets the player choose a seed and bubble count for the next game. Loaded fills the controls from
 * GameConfigure and clears StartNewGame. Only Yes writes the choices back and sets that flag,
 * which GamePage checks when it loads; No leaves the flag clear and goes back.
 */
using System;

namespace BubbleBreaker
{
    public partial class NewGamePage
    {
        /// <summary>
        /// Keeps the application bar from being built again when Loaded fires more than once.
        /// </summary>
        private bool _initiated;

        public NewGamePage()
        {
            InitializeComponent();
        }

        private void InitApplicationBar()
        {
            this.ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            Microsoft.Phone.Shell.ApplicationBarIconButton abm_yes = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Images/Yes.png", UriKind.Relative));
            abm_yes.Text = TextStrings.NewGameConfirm;
            abm_yes.Click += new EventHandler(ApplicationBarIconButton_Click_Yes);
            this.ApplicationBar.Buttons.Add(abm_yes);

            Microsoft.Phone.Shell.ApplicationBarIconButton abm_newRand = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Images/Gift.png", UriKind.Relative));
            abm_newRand.Text = TextStrings.NewGameRandSeed;
            abm_newRand.Click += new EventHandler(ApplicationBarIconButton_Click_NewRandom);
            this.ApplicationBar.Buttons.Add(abm_newRand);

            Microsoft.Phone.Shell.ApplicationBarIconButton abm_no = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Images/No.png", UriKind.Relative));
            abm_no.Text = TextStrings.NewGameCancel;
            abm_no.Click += new EventHandler(ApplicationBarIconButton_Click_No);
            this.ApplicationBar.Buttons.Add(abm_no);
        }

        private void ApplicationBarIconButton_Click_Yes(object sender, EventArgs e)
        {
            int seed;
            // A box that holds no seed from 0 to MaxRandSeed - 1 leaves the page open and the
            // configuration unchanged.
            if (!int.TryParse(edtSeed.Text, out seed) || seed < 0 || seed >= GameConfigure.MaxRandSeed)
            {
                return;
            }
            GameConfigure.Instance.StoredRandSeed = seed;
            // The list items begin at 2, so index n - 2 gives a bubble count of n.
            GameConfigure.Instance.BubbleCount = lbBubbleCount.SelectedIndex + 2;
            GameConfigure.Instance.StartNewGame = true;
            // Navigated to rather than gone back to, so that it reaches the game page from the
            // ranking page too; GamePage clears the back stack when it loads.
            NavigationService.Navigate(new Uri("/GamePage.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click_NewRandom(object sender, EventArgs e)
        {
            // Only fills the box; the configuration changes when Yes is pressed.
            edtSeed.Text = (new Random()).Next(GameConfigure.MaxRandSeed).ToString();
        }

        private void ApplicationBarIconButton_Click_No(object sender, EventArgs e)
        {
            // With the flag clear, GamePage's Loaded keeps the current game.
            GameConfigure.Instance.StartNewGame = false;
            NavigationService.GoBack();
        }

        private void NewGamePage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!_initiated)
            {
                InitApplicationBar();
                _initiated = true;
            }
            // Clearing the flag on each load means that leaving this page any way other than Yes
            // starts no new game.
            GameConfigure.Instance.StartNewGame = false;
            edtSeed.Text = GameConfigure.Instance.StoredRandSeed.ToString();
            // Reverses the + 2 mapping in the Yes handler: a bubble count of 5 selects index 3.
            lbBubbleCount.SelectedIndex = GameConfigure.Instance.BubbleCount - 2;
            lbBubbleCount.ScrollIntoView(lbBubbleCount.SelectedItem);
        }

        private void edtSeed_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Selecting the whole seed lets typing replace it rather than add to it.
            edtSeed.SelectAll();
        }
    }
}
