using System.Threading.Tasks;

namespace ZensaRix.Barcodes
{
    /// <summary>
    /// One kind of barcode on the Barcodes screen; BarcodeViewModel loads every module together.
    /// </summary>
    public interface IBarcodeModule
    {
        /// <summary>
        /// The module's fixed name, shown on its tab; Title is the label's own editable title.
        /// </summary>
        string Name { get; }

        Task LoadAsync();
    }
}
