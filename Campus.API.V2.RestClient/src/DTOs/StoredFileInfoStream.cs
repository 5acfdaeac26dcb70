/*
 * File metadata whose content comes from a factory that returns a Stream.
 */
using System;
using System.IO;

namespace Campus.API.V2.RestClient.DTOs
{
    public class StoredFileInfoStream: StoredFileInfo
    {
        public Func<Stream> Stream { get; set; }
    }
}
