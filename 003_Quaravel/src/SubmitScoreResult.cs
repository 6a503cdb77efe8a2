/*
 * Carries the outcome of a score submission, Failed, Completed or Pending, plus the returned ranks
 * when there are any.
 */
using System.Collections.Generic;

namespace Quaravel
{
    public class SubmitScoreResult
    {
        public enum ResultStatus
        {
            Failed,
            Completed,
            Pending,
        }

        private readonly ResultStatus _status;
        private List<LeaderboardEntry> _ranks;

        internal SubmitScoreResult(ResultStatus status)
        {
            _status = status;
        }

        internal SubmitScoreResult(ResultStatus status, IEnumerable<LeaderboardEntry> ranks)
            :
            this(status)
        {
            // Copies the ranks into a new list; results built from a status alone have null Ranks.
            _ranks = new List<LeaderboardEntry>(ranks);
        }

        public ResultStatus Status { get { return _status; } }

        public List<LeaderboardEntry> Ranks { get { return _ranks; } }
    }
}
