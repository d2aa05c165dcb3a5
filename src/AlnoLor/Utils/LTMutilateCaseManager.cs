namespace AlnoLor.Utils
{
    /// <summary>
    /// Waits for a number of results and then calls back once.
    /// </summary>
    public class LTMutilateCaseManager
    {
        public LTMutilateCase AddMutiCaseCallBack(int count, LTMutilateCaseCallBack callBack)
        {
            return new LTMutilateCase(count, callBack);
        }
    }

    public class LTMutilateCase
    {
        private readonly bool?[] _results;
        private readonly object[] _objs;
        private readonly LTMutilateCaseCallBack _callBack;
        private int _remainCount;

        public LTMutilateCase(int count, LTMutilateCaseCallBack callBack)
        {
            _results = new bool?[count];
            _objs = new object[count];
            _remainCount = count;
            _callBack = callBack;
        }

        /// <summary>
        /// Once every index has reported, the callback runs once with whether all succeeded and
        /// the reported objects in index order.
        /// </summary>
        public void UpdateResult(int index, bool status, object obj)
        {
            _results[index] = status;
            _objs[index] = obj;
            if (--_remainCount > 0)
            {
                return;
            }
            bool allDone = true;
            foreach (var result in _results)
            {
                allDone &= result.Value;
            }
            _callBack(allDone, _objs);
        }
    }
}
