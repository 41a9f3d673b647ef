/*
 * Hands out one shared serializer per SerializationMethod, chosen by enum value or content-type
 * string, and reads serialized items from a file or stream in batches. ProcessStream calls the
 * serializer's Deserialize<T>(Stream) once per item and gathers the items into a list. It awaits
 * the caller's processor on each full batch and once more at the end, and reports the outcome as a
 * ResultMessage rather than throwing.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using Yummy.Types;

namespace Yummy.Serialisation
{
    public class Utils
    {

        public static JsonSerializerSettings JsonSettings
        {
            get
            {
                return JsonYummySerializer.JsonSettings;
            }
        }

        private static IYummySerializer[] serializers;



        static IYummySerializer[] createSerializers()
        {
            var bsz = new ProtobufSerializer();

            var jsz = new JsonYummySerializer();
            var stjsz = new JsonSystemTextSerializer();
            IYummySerializer[] serializers = new IYummySerializer[] { bsz, jsz, stjsz };
            return serializers;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; null or any unlisted string falls back to JSON.
        /// </summary>
        public static IYummySerializer GetSerializer(string contentType)
        {
            SerializationMethod method = SerializationMethod.JSON;
            if (contentType == "application/protobuf") method = SerializationMethod.Protobuf;
            else if (contentType == "application/json") method = SerializationMethod.JSON;
            else if (contentType == "application/systemtextjson") method = SerializationMethod.SystemTextJson;

            return GetSerializer(method);
        }

        /// <summary>
        /// The array is built on first call with one Protobuf, one Newtonsoft and one
        /// System.Text.Json serializer. A method that none of them reports throws.
        /// </summary>
        public static IYummySerializer GetSerializer(SerializationMethod method = SerializationMethod.JSON)
        {
            if (serializers == null)
            {
                serializers = createSerializers();
            }

            var s = serializers.FirstOrDefault(a => a.SerializationMethod == method);
            if (s == null) { throw new Exception("Serializer not found: " + Enum.GetName(typeof(SerializationMethod), method)); }
            return s;
        }

        // from file
        public static async System.Threading.Tasks.Task<ResultMessage> ProcessFile<T>(string path, SerializationMethod method, Func<System.Collections.Generic.IEnumerable<T>, System.Threading.Tasks.Task> processor, System.Threading.CancellationToken token, IProgress<double> progress = null, int batchSize = 10)
        {
            using (var filestream = File.OpenRead(path))
            {
                return await ProcessStream<T>(filestream, method, processor, token, progress, batchSize);
            }
        }

        public static async System.Threading.Tasks.Task<ResultMessage> ProcessStream<T>(Stream stream, SerializationMethod method, Func<System.Collections.Generic.IEnumerable<T>, System.Threading.Tasks.Task> processor, System.Threading.CancellationToken token, IProgress<double> progress = null, int batchSize = 10)
        {
            IYummySerializer sz = GetSerializer(method);
            int itemCount = 1;
            string message = "OK";
            long lastStreamPosition = 0;
            try
            {

                var batch = new System.Collections.Generic.List<T>();
                // Needs a seekable stream for Position and Length; a stream that is not seekable
                // fails here and is reported through the outer catch. Reading stops once one byte
                // or less remains.
                while (stream.Position < stream.Length - 1)
                {
                    token.ThrowIfCancellationRequested();

                    lastStreamPosition = stream.Position;

                    try
                    {
                        var item = sz.Deserialize<T>(stream);
                        batch.Add(item);
                    }
                    catch (Exception)
                    {
                        // A bad item is skipped and reading continues. Only the latest failure is
                        // kept, and it turns the whole result into Fail even though other items
                        // reached the processor.
                        message = $"sz error for {typeof(T).Name} item {itemCount} position {lastStreamPosition}";
                    }

                    // With batchSize 10 and 25 items, the processor gets 10, 10, then 5; with
                    // exactly 20 items, the last call gets an empty list. The list is cleared
                    // after each await, so the processor must not keep it.
                    if (batch.Count == batchSize)
                    {
                        await processor(batch);
                        batch.Clear();
                    }
                    itemCount += 1;
                }
                await processor(batch);

            }
            catch (Exception ex)
            {
                // Cancellation and processor errors also end up here and are returned as Fail
                // rather than rethrown.
                return ResultMessage.Fail(ex.Message);
            }
            if (message == "OK")
                return ResultMessage.Succeed(message);

            return ResultMessage.Fail(message);
        }
    }
}
