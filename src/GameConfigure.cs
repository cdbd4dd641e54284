/*
 * Holds one lazily created settings object shared by the pages. RankingPage sets StartNewGame and
 * StoredRandSeed on it before going to a game. The defaults ask for a new game with five bubble
 * types.
 */
using System;

namespace BubbleBreaker
{
    public class GameConfigure
    {
        public const int MaxRandSeed = 10000;

        public const int MaxBubbleCount = 6;

        static GameConfigure s_instance;

        GameConfigure()
        {
            this.StartNewGame = true;
            // Next(MaxRandSeed) yields 0 to 9999 and never 10000.
            this.StoredRandSeed = new Random().Next(MaxRandSeed);
            this.BubbleCount = 5;
        }

        public int StoredRandSeed { get; set; }


        public bool StartNewGame { get; set; }

        public int BubbleCount { get; set; }

        public static GameConfigure Instance 
        { 
            get 
            { 
                // Created without locking; the first caller of Instance builds it.
                if ( s_instance == null)
                {
                    s_instance = new GameConfigure();
                }

                return s_instance;
            }
        }
                              
    }
}
