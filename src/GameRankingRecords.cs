/*
 * Stores game results in a LINQ to SQL database in isolated storage and reads back the best scores
 * for a board. Instance creates the context on first use and creates the database whenever it is
 * missing, so callers can query at once. SaveRecord inserts one row per call and commits
 * immediately. GetTopRanking filters by width, height and bubble-type count, and optionally by
 * seed, then orders by score. LastGame is shared state that the ranking page reads.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace BubbleBreaker
{
    public class GameRankingRecords : DataContext
    {
        private const string s_connStr = "Data Source=isostore:/Records.sdf";

        // Pass the connection string to the base class.
        private GameRankingRecords() : base(s_connStr)
        {
        }

        public static GameRankingRecords Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameRankingRecords();                   
                }

                // Checked on every access, not only the first, so each Instance call probes for
                // the database.
                if (!s_instance.DatabaseExists())
                {
                    s_instance.CreateDatabase();
                }

                return s_instance;
            }
        }

        /// <summary>
        /// LINQ to SQL fills this table field when the context is constructed.
        /// </summary>
        public Table<GameRankRecord> Records;

        private static GameRankingRecords s_instance = null;

        public BubbleBreakerGame LastGame { get; set; }
       
        public  void SaveRecord(BubbleBreakerGame game)
        {
            // Time is the primary key, so each saved row needs a distinct timestamp.
            GameRankRecord rec = new GameRankRecord() 
            { 
                Name = TextStrings.MyScore,
                Score = game.TotalScore,
                Seed = game.Seed,
                Time = DateTime.Now,
                BubbleTypeCount = game.BubbleTypeCount,
                Width = game.Width,
                Height = game.Height
            };

            Records.InsertOnSubmit(rec);
            this.SubmitChanges();                               

        }

        /// <summary>
        /// A negative seed turns the seed filter off; RankingPage passes -1 when its seed checkbox
        /// is unchecked.
        /// </summary>
        public List<GameRankRecord> GetTopRanking(BubbleBreakerGame game, int seed, int count)
        {
            var rankRecord =
                from rec in this.Records
                where rec.Width == game.Width &&
                rec.Height == game.Height &&
                rec.BubbleTypeCount == game.BubbleTypeCount &&
                (seed < 0 || rec.Seed == seed)
                orderby rec.Score descending
                select rec;

            // Take is applied after the descending sort, so these are the highest scores.
            return rankRecord.Take(count).ToList();
        }

    }

    // Data Model
    [Table]
    public class GameRankRecord
    {
        [Column]
        public string Name { get; set; }

        [Column]
        public int Score { get; set; }

        [Column]
        public int Seed { get; set; }

        [Column(IsPrimaryKey=true)]
        public DateTime Time { get; set; }

        [Column]
        public int BubbleTypeCount { get; set; }

        [Column]
        public int Width { get; set; }

        [Column]
        public int Height { get; set; }
       
    }
}
