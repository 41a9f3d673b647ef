/*
 * Builds a product info string once at type load and decides, on first request, whether the
 * library runs in evaluation mode. GetEvaluation caches its result under a lock and appends a mode
 * suffix to the info string, so getInfoVersion shows that suffix only after GetEvaluation has run.
 */
using ibex4.licensing;
using ibex4.exceptions;
using System;
using System.Text;
using System.Reflection;

namespace ibex4.versioning
{
    class XVersion
    {
        static string m_buildIndependentVersion = "6.11.4.4";

        public readonly static string BUILD_RELEASE_DATE = "2026-04-24";
        static bool m_evaluation = true;
        static bool m_checkedLicense = false;
        static string m_infoVersion = "";
        /// <summary>
        /// Empty array used only as the lock object for GetEvaluation.
        /// </summary>
        static byte[] _lock = new byte[0];
        static XVersion()
        {
            StringBuilder builder = new StringBuilder("Ibex PDF Creator ");
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            string ours_new = m_buildIndependentVersion;
            builder.Append(ours_new);
            builder.Append(" [.NET 10/64]");
            builder.Append("P");
            m_infoVersion = builder.ToString();
        }
        public static string getInfoVersion()
        {
            return m_infoVersion;
        }
        public static string GetVersionNumber()
        {
            return m_buildIndependentVersion;
        }
        public static string GetBuildIndependentVersion()
        {
            return m_buildIndependentVersion;
        }
        public static bool GetEvaluation()
        {
            lock (_lock)
            {
                if (!m_checkedLicense)
                {
                    try
                    {
                        // Assumes a licensed run; any exception from checkLicense other than
                        // UpgradeRequiredException flips this back to evaluation.
                        m_evaluation = false;
                        OldGenerator.checkLicense();
                    }
                    catch (UpgradeRequiredException)
                    {
                        // Rethrown before m_checkedLicense is set, so the next call repeats the
                        // whole check.
                        throw;
                    }
                    catch (Exception)
                    {
                        m_evaluation = true;
                    }
                    if (m_evaluation)
                    {
                        LicensedObject licensed = new LicensedObject();
                        licensed.validateLicense();
                    }
                    // Set only after validateLicense returns, so if it throws, the check runs
                    // again on the next call while m_evaluation stays true.
                    m_checkedLicense = true;
                    if (m_evaluation)
                    {
                        // The suffix is appended only once, because this branch runs only while
                        // m_checkedLicense is false.
                        m_infoVersion += "/Evaluation";
                    }
                    else
                    {
                        if (OldGenerator.getRuntimeLicensed())
                        {
                            m_infoVersion += "/R";
                        }
                    }
                }
            }
            return m_evaluation;
        }
    }
}
