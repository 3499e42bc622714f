/*
 * Holds two bytes; ToString prints phaseType 1 and busType 6 as paseType="1" bus type="6" plus a
 * trailing space.
 */
namespace CaldaRel
{
    public struct CommType
    {
        public byte phaseType;

        public byte busType;

        /// <summary>
        /// To string method.
        /// </summary>
        public override string ToString()
        {
            return "paseType=\"" + phaseType + "\" bus type=\"" + busType + "\" ";
        }
    }
}
