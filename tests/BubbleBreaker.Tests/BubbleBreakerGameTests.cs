/*
 * Tests for BubbleBreakerGame that build small boards from strings, drive them through a Tap
 * helper that mirrors the page's tap handling, and read the board back as strings for comparison.
 * Game writes digits into Bubbles after InitBubbles. Tap picks SelectCell or RemoveBubblesFrom
 * based on the current Masks. Rows reads the board out top row first. The asserted scores fit n
 * times n minus one for a group of n cells: three cells give 6 and two give 2.
 */
using System.Linq;
using Xunit;

namespace BubbleBreaker.Tests
{
    public class BubbleBreakerGameTests
    {
        /// <summary>
        /// Makes a game as GamePage.NewGame does, then writes the rows (top first) into its board.
        /// A digit is a colour and '.' an empty cell.
        /// </summary>
        private static BubbleBreakerGame Game(params string[] rows)
        {
            // Width is the row length and height is the row count. The board that InitBubbles
            // fills from seed 0 is overwritten cell by cell below, so its random colours never
            // matter.
            BubbleBreakerGame game = new BubbleBreakerGame(rows[0].Length, rows.Length, 5, 0);
            game.InitBubbles();
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    // Bubbles is indexed [x, y] with x as the column, so each row string is read
                    // across x. A '.' becomes -1 and Rows maps any negative value back to '.',
                    // while a digit such as '3' becomes 3.
                    game.Bubbles[x, y] = (short)(rows[y][x] == '.' ? -1 : rows[y][x] - '0');
                }
            }
            return game;
        }

        private static string[] Rows(BubbleBreakerGame game)
        {
            return Enumerable.Range(0, game.Height)
                .Select(y => new string(Enumerable.Range(0, game.Width)
                    .Select(x => game.Bubbles[x, y] < 0 ? '.' : (char)('0' + game.Bubbles[x, y])).ToArray()))
                .ToArray();
        }

        /// <summary>
        /// A tap as GamePage.gridGame_Tap handles it: a tap in the highlighted group breaks it,
        /// any other tap selects.
        /// </summary>
        private static bool Tap(BubbleBreakerGame game, int x, int y)
        {
            // A tap inside the highlighted group breaks it, and RemoveBubblesFrom's result is
            // returned so tests can see whether anything broke. Any other tap only selects and so
            // reports false.
            if (game.Masks[x, y] == CellState.Selected || game.Masks[x, y] == CellState.Connected)
            {
                return game.RemoveBubblesFrom(x, y);
            }
            game.SelectCell(x, y);
            return false;
        }

        [Fact]
        public void SameSeedGivesSameBoardWithEveryColour()
        {
            BubbleBreakerGame first = new BubbleBreakerGame(12, 16, 5, 42);
            BubbleBreakerGame second = new BubbleBreakerGame(12, 16, 5, 42);
            BubbleBreakerGame other = new BubbleBreakerGame(12, 16, 5, 43);
            first.InitBubbles();
            second.InitBubbles();
            other.InitBubbles();

            Assert.Equal(42, first.Seed);
            Assert.Equal(Rows(first), Rows(second));
            Assert.NotEqual(Rows(first), Rows(other));
            // Each of the five colour values 0 to 4 must appear somewhere on the 12 by 16 board.
            Assert.Equal(new short[] { 0, 1, 2, 3, 4 }, first.Bubbles.Cast<short>().Distinct().OrderBy(c => c));
        }

        [Fact]
        public void TapSelectsTheGroupAndScoresIt()
        {
            BubbleBreakerGame game = Game(
                "0.1",
                "002",
                "111");

            Tap(game, 1, 1);
            // The 0 group is (0,0), (0,1) and (1,1), three cells scoring 6. (0,0) joins through
            // its neighbour (0,1), not diagonally through (1,1).
            Assert.Equal(6, game.SelectedScore);
            Assert.Equal(1, game.SelectedPosition.x);
            Assert.Equal(1, game.SelectedPosition.y);
            Assert.Equal(CellState.Selected, game.Masks[1, 1]);
            Assert.Equal(CellState.Connected, game.Masks[0, 0]);
            Assert.Equal(CellState.Connected, game.Masks[0, 1]);
            foreach (var (x, y) in new[] { (2, 0), (2, 1), (0, 2), (1, 2), (2, 2) })
            {
                Assert.NotEqual(CellState.Selected, game.Masks[x, y]);
                Assert.NotEqual(CellState.Connected, game.Masks[x, y]);
            }

            // The lone 2 at (2,1) has no same-coloured neighbour, so it becomes the selection with
            // a score of 0.
            Tap(game, 2, 1);
            Assert.Equal(0, game.SelectedScore);
            Assert.Equal(2, game.SelectedPosition.x);

            // A tap on an empty cell clears the selection and sets the position to -1, -1.
            Tap(game, 1, 0);
            Assert.Equal(0, game.SelectedScore);
            Assert.Equal(-1, game.SelectedPosition.x);
            Assert.Equal(-1, game.SelectedPosition.y);

            // After a tap on an empty cell the group is no longer dimmed, so the next tap selects it again.
            Tap(game, 1, 1);
            Tap(game, 1, 0);
            Assert.False(Tap(game, 1, 1));
            Assert.Equal(6, game.SelectedScore);
        }

        [Fact]
        public void SecondTapBreaksTheGroupAndTheBubblesAboveFall()
        {
            BubbleBreakerGame game = Game(
                "123",
                "013",
                "002");

            Tap(game, 0, 1);
            Assert.True(Tap(game, 0, 2));
            // Column 0 drops its 1 two rows to the bottom and column 1 drops its 2 and 1 by one
            // row each. Every column falls on its own.
            Assert.Equal(new[] { "..3", ".23", "112" }, Rows(game));
            Assert.Equal(6, game.TotalScore);

            Tap(game, 2, 2);
            // A single bubble can be selected but not broken: the second tap returns false and
            // leaves the board and score unchanged.
            Assert.False(Tap(game, 2, 2));
            Assert.Equal(new[] { "..3", ".23", "112" }, Rows(game));
            Assert.Equal(6, game.TotalScore);
        }

        [Fact]
        public void BackUndoesStepByStepAndANewMoveDropsTheUndoneSteps()
        {
            BubbleBreakerGame game = Game(
                "01",
                "01",
                "23",
                "23");
            Assert.False(game.CanBack);

            Tap(game, 0, 0);
            Tap(game, 0, 0);
            Tap(game, 1, 0);
            Tap(game, 1, 0);
            Assert.Equal(new[] { "..", "..", "23", "23" }, Rows(game));
            Assert.Equal(4, game.TotalScore);

            // Each Back restores one break, board and score together, so the score goes from 4 to
            // 2 and then to 0.
            game.Back();
            Assert.Equal(new[] { ".1", ".1", "23", "23" }, Rows(game));
            Assert.Equal(2, game.TotalScore);
            game.Back();
            Assert.Equal(new[] { "01", "01", "23", "23" }, Rows(game));
            Assert.Equal(0, game.TotalScore);
            Assert.False(game.CanBack);

            Tap(game, 1, 3);
            Tap(game, 1, 3);
            Assert.Equal(new[] { "0.", "0.", "21", "21" }, Rows(game));
            // CanBack is false after a single Back, so the new move dropped the two steps undone
            // earlier instead of keeping them behind it.
            game.Back();
            Assert.Equal(new[] { "01", "01", "23", "23" }, Rows(game));
            Assert.False(game.CanBack);
        }

        [Fact]
        public void GameIsCompletedOnceNoTwoTouchingBubblesShareAColour()
        {
            BubbleBreakerGame game = Game(
                "12",
                "03",
                "01");

            Tap(game, 0, 1);
            Tap(game, 0, 1);
            Assert.Equal(new[] { ".2", ".3", "11" }, Rows(game));
            // The fallen 1 now sits beside the other 1 on the bottom row, so a move remains.
            Assert.False(game.IsCompleted);

            Tap(game, 0, 2);
            Tap(game, 0, 2);
            // The emptied column 0 stays where it is. The remaining 2 above 3 share no colour, so
            // the game is completed.
            Assert.Equal(new[] { "..", ".2", ".3" }, Rows(game));
            Assert.Equal(4, game.TotalScore);
            Assert.True(game.IsCompleted);
        }
    }
}
