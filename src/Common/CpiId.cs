/*
 * Hands out rising integer IDs from one static counter starting at 1; creating an instance resets
 * the counter to 1.
 */
namespace CPIXML.Model.Common
{
    public class CpiId
    {
        private static int CurrentId = 1;

        public CpiId()
        {
            CurrentId = 1;
        }
        public static int GetId()
        {
            return CurrentId++;
        }
    }
}
