/*
 * Saves and loads a list of source-to-position pairs as JSON in SourceOrder.my, in the
 * application's base directory. SourceOrder is the stored record and carries an Index and an
 * ESourceId. SourceIndexOrderSerializer writes the whole list, replacing the file each time. It
 * reads the list back, returning an empty list when the file is missing or unreadable as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WirelessAudio.Helpers
{
    [DataContract(Name = "SourceOrder")]
    public class SourceOrder
    {
        /// <summary>
        /// DataContractJsonSerializer does not call this constructor when reading, so both data
        /// members are filled directly from the stored JSON.
        /// </summary>
        public SourceOrder(int index, Models.Enums.ESourceId sourceId)
        {
            Index = index;
            SourceId = sourceId;
        }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public Models.Enums.ESourceId SourceId { get; set; }
    }


    public class SourceIndexOrderSerializer : ISourceIndexOrderSerializer
    {
        private readonly DataContractJsonSerializer _serializer;

        /// <summary>
        /// The file sits beside the executable, not in a per-user folder.
        /// </summary>
        public readonly string FileFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SourceOrder.my");
       
        public SourceIndexOrderSerializer()
        {
            _serializer = new DataContractJsonSerializer(typeof(List<SourceOrder>));
        }

        public void Serialize(List<SourceOrder> sourceOrder)
        {
            // FileMode.Create overwrites any previous order.
            using (Stream stream = new FileStream(FileFullPath, FileMode.Create))
            {
                _serializer.WriteObject(stream, sourceOrder);
            }
        }

        public List<SourceOrder> Deserialize()
        {
            try
            {
                using (Stream stream = new FileStream(FileFullPath, FileMode.Open))
                {
                    // A JSON root that is not a list of SourceOrder gives null here rather than an
                    // exception.
                    var sourceOrders = _serializer.ReadObject(stream) as List<SourceOrder>;
                    return sourceOrders;
                }
            }
            catch (SerializationException)
            {
                // Only parse failures and a missing file become an empty list; other I/O
                // exceptions reach the caller.
                return new List<SourceOrder>();
            }
            catch (FileNotFoundException)
            {
                return new List<SourceOrder>();
            }
        }
    }
}
