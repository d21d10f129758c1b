using System;
using Simulator.DataClasses;

namespace Simulator.ServiceClasses
{
    public class PlaceholderNames
    {
        static string _L(String _l) { return _l; }

        #region Funciones quizzes no comerciales

        public static string GetExamName(ExamAttempt attempt)
        {
            //No implementada
            return null;
        }

        public static string GetExamNumber(ExamAttempt attempt)
        {
            //No implementada
            return null;
        }

        #endregion
    }
}
