/*
 * Holds a method name with an ArrayList of Parameter objects that callers append with addParameter
 * and read back by position with getParameter.
 */
using System;


using System.Collections;

namespace GSlide
{
    public class ActionCallback
    {
        public string methodName = "";
        public ArrayList parameters;
        public int order = 0;

        public ActionCallback(String strName)
        {
            methodName = strName;
            parameters = new ArrayList();
        }

        public void addParameter(Parameter param)
        {
            int index = 0;
            try {                index = parameters.Count;            }
            catch { }

            // Any exception from Add is swallowed, so a failed add leaves the list unchanged
            // without notice.
            try
            {
                parameters.Add(param);
            }
            catch { }
        }

        /// <summary>
        /// The cast expects every stored item to be a Parameter; an index outside the list makes
        /// ArrayList throw.
        /// </summary>
        public Parameter getParameter(int index) { return (Parameter)parameters[index]; }

    }
}
