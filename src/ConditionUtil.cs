/*
 * Helpers that compare two ints or floats using the operator chosen by a CompareType, and that
 * turn an IConditionProgressInfo into a progress fraction or a counted label.
 */
using UnityEngine;

namespace FrameworkNs
{
    public static class ConditionUtil
    {
        public static bool Compare(int a, int b, CompareType compareType)
        {
            switch (compareType)
            {
                case CompareType.Equal: return a == b;
                case CompareType.Greater: return a > b;
                case CompareType.Less: return a < b;
                case CompareType.NotEqual: return a != b;
                case CompareType.GreaterEqual: return a >= b;
                case CompareType.LessEqual: return a <= b;
            }
            // Any CompareType value not listed above falls through to false.
            return false;
        }
        public static bool Compare(float a, float b, CompareType compareType)
        {
            switch (compareType)
            {
                case CompareType.Equal: return a == b;
                case CompareType.Greater: return a > b;
                case CompareType.Less: return a < b;
                case CompareType.NotEqual: return a != b;
                case CompareType.GreaterEqual: return a >= b;
                case CompareType.LessEqual: return a <= b;
            }
            return false;
        }
        /// <summary>
        /// Null info gives 0 and a zero target counts as complete, avoiding division by zero;
        /// otherwise Current over Target, e.g. 3 and 4 give 0.75. The result is not clamped, so 5
        /// and 4 give 1.25.
        /// </summary>
        public static float GetProgress(this IConditionProgressInfo conditionProgressInfo)
        {
            if (conditionProgressInfo == null)
                return 0;
            if (conditionProgressInfo.Target == 0)
                return 1;
            return (float)conditionProgressInfo.Current / conditionProgressInfo.Target;
        }
        /// <summary>
        /// Appends the counts in parentheses, e.g. "Kill" with 3 of 5 gives "Kill(3/5)"; null info
        /// returns text unchanged.
        /// </summary>
        public static string AppendProgrss(this IConditionProgressInfo conditionProgressInfo,string text)
        {
            if (conditionProgressInfo == null)
                return text;
            return $"{text}({conditionProgressInfo.Current}/{conditionProgressInfo.Target})";
        }
    }
}
