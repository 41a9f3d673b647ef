using System.Threading.Tasks;

namespace ZensaRix.Barcodes
{
    /// <summary>
    /// One kind of barcode on the Barcodes screen; BarcodeViewModel loads every module together.
    /// </summary>
    public interface IBarcodeModule
    {
        string Title { get; }

        Task LoadAsync();
    }
}
