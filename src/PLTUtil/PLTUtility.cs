using System.Globalization;

namespace PLTUtil
{
    public class PLTUtility
    {
        /// <summary>
        /// The number in pStr, read the same on any machine culture; 0 where it is not one.
        /// </summary>
        public double ConvertToDouble(string pStr)
        {
            double dValue;
            return double.TryParse(pStr, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) ? dValue : 0;
        }

        public int ConvertToInt(string pStr)
        {
            int iValue;
            return int.TryParse(pStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : 0;
        }
    }
}
