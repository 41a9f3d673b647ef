/*
 * An ICameraBoss that has no cameras: listing returns an already-completed empty sequence, and
 * GetCamera returns null for any index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZensaRix.Utils
{
    public class NoCameraBoss : ICameraBoss
    {
        public ICameraCapture GetCamera(int i)
        {
            return null;
        }

        public Task<IEnumerable<int>> ListCameras()
        {
            return Task.FromResult( Enumerable.Range( 0, 0 ) );
        }
    }
}
