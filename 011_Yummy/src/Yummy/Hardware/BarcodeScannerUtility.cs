/*
 * Assembles barcodes from characters that a keyboard-style scanner delivers one at a time. Each
 * character goes through AddSymbol. A character that any decoder calls a prefix flushes the buffer
 * and starts a new code. A newline flushes without being stored, and anything else is appended. A
 * flush hands the text to the first decoder that accepts it, or to Scancode.FromTypeLabel if none
 * does, and publishes the result on GotNewBarcode unless its type is Unknown. Each stored
 * character is echoed on GotScanChar, and BufferValue change notifications let a bound view show
 * the partial code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Text;
using Yummy.Types;

namespace Yummy.Hardware;

public class BarcodeScannerUtility : BindableBase
{
    private readonly StringBuilder buffer = new StringBuilder();
    /// <summary>
    /// Held as an array so decoder order is fixed; the earliest decoder whose CanDecode accepts the
    /// text is the one used.
    /// </summary>
    private readonly IScanDecoder[] decoders;
    /// <summary>
    /// Not readonly because ClearSubscriptions replaces it; GotNewBarcode wraps whichever instance
    /// is current at the moment the property is read.
    /// </summary>
    private Subject<Scancode> barcodeReceivedSubject = new Subject<Scancode>();
    
    private readonly Subject<char> charAddedSubject = new Subject<char>();
    private decimal? currentCharSpace;

    public BarcodeScannerUtility(IEnumerable<IScanDecoder> decoders)
    {
        this.decoders = decoders.ToArray();
    }

    public IObservable<Scancode> GotNewBarcode => barcodeReceivedSubject.AsObservable();
    public IObservable<char> GotScanChar => charAddedSubject.AsObservable();

    public int CurrentLength => buffer.Length;

    public decimal? CurrentCharSpace
    {
        get => currentCharSpace;
        private set
        {
            currentCharSpace = value;
            OnPropertyChanged();
        }
    }
    
    public string BufferValue => buffer.ToString();

    public void AddSymbol(char symbol)
    {
        var prefixFound = decoders.Any(a => a.IsPrefix(symbol));
        if (prefixFound)
        {
            // cancel the current buffer and start a new one
            ValidateBarcodeAndSend();
            
            // Flushing before appending makes the prefix the first character of the next code,
            // e.g. buffer "AB" then prefix 'X' sends "AB" and leaves "X" buffered.
            buffer.Append(symbol);
            charAddedSubject.OnNext(symbol);
            OnPropertyChanged(nameof(BufferValue));
        }
        else if (symbol == '\n') // Carriage return or whatever Enter is seen as
        {
            // dump the current buffer and call it a day
            ValidateBarcodeAndSend();
        }
        else
        {
            buffer.Append(symbol);
            charAddedSubject.OnNext(symbol);
            OnPropertyChanged(nameof(BufferValue));
        }
    }

    public void Clear()
    {
        buffer.Clear();
        OnPropertyChanged(nameof(BufferValue));
    }

    public bool IsPrefix(char symbol)
    {
        return decoders.Any(a => a.IsPrefix(symbol));
    }
    
    public bool PossiblePrefix(char symbol)
    {
        return decoders.Any(a => a.PossiblePrefix(symbol));
    }

    private void ValidateBarcodeAndSend()
    {
        // Codes shorter than two characters are dropped without notice, so a newline after one
        // stray character just empties the buffer.
        if (buffer.Length < 2)
        {
            buffer.Clear();
            return;
        }

        try
        {
            // The text is copied and the buffer cleared before decoding, so the next scan starts
            // empty whether decoding succeeds, yields Unknown, or throws.
            var finishedBarcode = buffer.ToString();
            buffer.Clear();

            var decoder = decoders.FirstOrDefault(a => a.CanDecode(finishedBarcode));

            var barcode = decoder != null ? decoder.Decode(finishedBarcode) : Scancode.FromTypeLabel(finishedBarcode);

            // Codes that no path could identify are discarded instead of being published.
            if (barcode.Type != BarcodeType.Unknown)
                barcodeReceivedSubject.OnNext(barcode);
        }
        catch
        {
            // Any exception from a decoder is swallowed; the scanned text is lost and no barcode
            // is emitted.
            buffer.Clear();
        }

        OnPropertyChanged(nameof(BufferValue));
    }


    /// <summary>
    ///     Used during testing: will take a string and process it as if you are typing it on the scanner
    /// </summary>
    /// <param name="input"></param>
    public void TryDecode(string input)
    {
        // Without a trailing '\n' or a later prefix character, the last code stays in the buffer
        // and is not sent.
        foreach (var ch in input) AddSymbol(ch);
    }

    public void ClearSubscriptions()
    {
        // Subscribers obtained before this call stop receiving barcodes; callers must read
        // GotNewBarcode again to subscribe to the new subject.
        barcodeReceivedSubject?.Dispose();
        barcodeReceivedSubject = new Subject<Scancode>();
    }
}
