/*
 * A name and value pair for a callback argument, whose type stays "string" and order 0 unless the
 * caller sets them.
 */
using System;

namespace GSlide
{
    public class Parameter
    {
        public string name = "";
        public string type = "string";
        public int order = 0;
        public string paramValue = "";

        public Parameter(String strName, String val)
        {
            name = strName;
            paramValue = val;
        }


    }
}
