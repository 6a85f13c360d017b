/*
 * Turns the text a row reads through BaseData into numbers. Scalar getters parse one named
 * element, and array getters parse each value child of a named element. Empty text becomes 0.
 * Parsing uses NumberStyles.Any with the current culture, so a decimal point or comma is read
 * according to the locale of the running system.
 */
using System;
using System.Globalization;

namespace SynoVio.Table
{
    public class DDataRow : BaseData
    {
        public void GetData(out float fValue, string name)
        {
            fValue = 0.0f;

            string value = "";
            _GetData(out value, name);
            value.Trim();

            // _GetData has already trimmed the text, so an element that holds only whitespace
            // yields 0 rather than a parse exception.
            if (value.Length > 0)
                fValue = float.Parse(value, NumberStyles.Any, CultureInfo.CurrentCulture);
        }

        public void GetData(out int nValue, string name)
        {
            nValue = 0;
            string value = "";
            _GetData(out value, name);

            if (value.Length > 0)
                nValue = Int32.Parse(value, NumberStyles.Any, CultureInfo.CurrentCulture);
            else
                nValue = 0;
        }

        public void GetArrayData(out float[] fValue, int destSize, string name)
        {
            string[] value = new string[destSize];
            fValue = new float[destSize];

            // This throws unless the named element has exactly destSize value children, so every
            // slot read in the loop below has been filled.
            _GetArrayData(value, destSize, name);
            for (int i = 0; i < destSize; ++i)
            {
                value[i].Trim();

                if (value[i].Length > 0)
                    fValue[i] = float.Parse(value[i], NumberStyles.Any, CultureInfo.CurrentCulture);
                else
                    fValue[i] = 0;
            }
        }

        public void GetArrayData(out int[] nValue, int destSize, string name)
        {
            string[] value = new string[destSize];
            nValue = new int[destSize];

            _GetArrayData(value, destSize, name);
            for (int i = 0; i < destSize; ++i)
            {
                value[i].Trim();

                if (value[i].Length > 0)
                    nValue[i] = Int32.Parse(value[i], NumberStyles.Any, CultureInfo.CurrentCulture);
                else
                    nValue[i] = 0;
            }
        }
    }
}
