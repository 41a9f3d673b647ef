/*
 * Enforces a per-user trial period by storing the day it began, as a tick count, in data.dat in
 * the assembly's isolated storage. validateLicense throws EvaluationExpiredException once more
 * than TRIAL_LENGTH days have passed. When reading fails for a reason other than a missing
 * directory, it starts the trial instead. getDaysToExpiry reports the days left and caches them.
 * All state is static, so instances share it, and one static lock serializes file access.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

using ibex4.logging;
using ibex4.exceptions;

namespace ibex4.licensing
{
    /// <summary>
    /// Summary description for LicencedObject.
    /// </summary>
    sealed internal class LicensedObject : IDisposable
    {
        /// <summary>
        /// Used only as a monitor and shared by every instance. C# locks are re-entrant, so the
        /// nested locks taken by validateLicense and then readTrialData on the same thread do not
        /// block.
        /// </summary>
        private static byte[] m_lock = new byte[0] { };
        public const long TRIAL_LENGTH = 30;
        // Number of days until expiry - read from file we write data to
        // after reading it this boolean is set, and we no longer read the file
        static bool m_daysLoaded = false;
        static long m_daysToExpiry = 0;
        public LicensedObject()
        {
            // Constructor
        }

        /// <summary>
        /// FileMode.Create replaces an existing file, so each call restarts the trial from today.
        /// The file holds one line: the ticks of today's midnight written as a plain integer.
        /// </summary>
        private void createData(IsolatedStorageFile isoStore)
        {
            lock (m_lock)
            {
                long dateDataCreated = DateTime.Today.Ticks;
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream("data.dat", FileMode.Create, isoStore);
                StreamWriter isoWriter = new StreamWriter(isoStream);
                isoWriter.WriteLine("{0:#0}", dateDataCreated);
                isoWriter.Flush();
                isoWriter.Close();
                isoStream.Close();
            }
        }

        /// <summary>
        /// Whole days elapsed come from integer division of the tick difference. Example: a file
        /// written 10 days ago gives days = 10 and m_daysToExpiry = 20. Day 30 gives 0. From day 31
        /// on, the method throws and leaves the field unchanged.
        /// </summary>
        private void readTrialData(IsolatedStorageFile isoStore)
        {
            StreamReader isoReader = null;
            try
            {
                lock (m_lock)
                {
                    IsolatedStorageFileStream isoStream =
                        new IsolatedStorageFileStream("data.dat", FileMode.Open, isoStore);
                    isoReader = new StreamReader(isoStream);
                    long dataCreatedOn = Convert.ToInt64(isoReader.ReadLine(), 10);

                    // Find out if the 30 days is over.
                    long days = (DateTime.Today.Ticks - dataCreatedOn) / TimeSpan.TicksPerDay;
                    if (days > TRIAL_LENGTH)
                    {
                        throw new EvaluationExpiredException();
                    }
                    m_daysToExpiry = TRIAL_LENGTH - days;
                }
            }
            catch (EvaluationExpiredException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (isoReader != null)
                {
                    isoReader.Close();
                }
            }
        }

        /// <summary>
        /// Returns normally unless the trial is over; then EvaluationExpiredException is logged as
        /// severe and rethrown. A missing store directory is ignored. Any other read failure leads
        /// to createData, which starts the trial now, and errors from createData are ignored.
        /// </summary>
        public void validateLicense()
        {
            IsolatedStorageFile isoStore = null;
            try
            {
                lock (m_lock)
                {
                    try
                    {
                        isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                        readTrialData(isoStore);
                    }
                    catch (EvaluationExpiredException)
                    {
                        // Caught before the general handler below, so an expired trial is not
                        // mistaken for unreadable data and restarted.
                        throw;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // Note: Mono seems to throw a DirectoryNotFoundException in cases where Microsoft .NET throws an IsolatedStorageException
                        return;
                    }
                    catch (Exception)
                    {
                        try
                        {
                            createData(isoStore);
                        }
                        catch (Exception)
                        {
                        }
                        return;
                    }
                }
            }
            catch (EvaluationExpiredException ex)
            {
                Logger.getLogger().severe(ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Logger.getLogger().warning("Caught unexpected " + ex.GetType().Name + " accessing storage." + ex.Message, ex);
                // Not expired yet.
            }
            finally
            {
                if (isoStore != null)
                {
                    isoStore.Close();
                }
            }
        }

        /// <summary>
        /// Every path below sets m_daysLoaded, so after the first completed call later calls return
        /// the cached value without touching storage or the lock.
        /// </summary>
        public long getDaysToExpiry()
        {
            if (m_daysLoaded)
            {
                return m_daysToExpiry;
            }
            IsolatedStorageFile isoStore = null;
            try
            {
                lock (m_lock)
                {
                    isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                    try
                    {
                        readTrialData(isoStore);
                    }
                    catch (Exception)
                    {
                        // Any exception from readTrialData, whatever its cause, reports the full
                        // TRIAL_LENGTH.
                        m_daysToExpiry = TRIAL_LENGTH;
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                // The Call to GetUserStoreForAssembly can throw an exception if the Isolated storage directory
                // does not exist.
                m_daysLoaded = true;
                m_daysToExpiry = 0;
            }
            catch (IsolatedStorageException)
            {
                // The Call to GetUserStoreForAssembly can throw an exception if the Isolated storage directory
                // does not exist.
                m_daysLoaded = true;
                m_daysToExpiry = 0;
            }
            catch (Exception ex)
            {
                // As in the two cases above, a store that cannot be opened reports zero days left.
                Logger.getLogger().warning("Caught unexpected " + ex.GetType().Name + " accessing storage." + ex.Message, ex);
                m_daysLoaded = true;
                m_daysToExpiry = 0;
            }
            finally
            {
                if (isoStore != null)
                {
                    isoStore.Close();
                }
            }
            m_daysLoaded = true;
            return m_daysToExpiry;
        }

        /// <summary>
        /// No resources are kept in fields, and Dispose(bool) is empty.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
        }
    }
}
