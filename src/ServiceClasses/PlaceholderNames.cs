/*
 * Both lookups ignore the attempt and always return null, so callers get no exam name or number
 * from here.
 */
using System;
using Simulator.DataClasses;

namespace Simulator.ServiceClasses
{
    public class PlaceholderNames
    {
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
