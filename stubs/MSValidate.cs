// Stand-in for the signage server's registration (licence) check, which is not part of this project.
// It always refuses: GetValidate returns "0", so CallSocket logs that the registration has expired
// and publishes nothing.

namespace NORTATRO.HWG.Server.Common
{
    public static class MSValidate
    {
        /// <summary>
        /// The registration check: "0" means refused.
        /// </summary>
        public static string GetValidate()
        {
            return "0";
        }
    }
}
