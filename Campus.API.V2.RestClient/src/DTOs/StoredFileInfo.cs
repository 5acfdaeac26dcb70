/*
 * Metadata for a stored file: ids, original name and extension, content type, hash and size. Type
 * derives a FileType from these fields, and SetRemoteInfoFrom copies the identity and size fields
 * of another instance onto this one.
 */
using System;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Campus.API.V2.RestClient.DTOs
{
    public class StoredFileInfo
    {
        public Guid Id { get; set; }

        public string OriginalFilename { get; set; }

        public string OriginalExtension { get; set; }

        public Guid OwnerId { get; set; }

        public string ContentType { get; set; }

        public string Hash { get; set; }

        public int FileSize { get; set; }

        [JsonIgnore]
        public FileType Type
        {
            get
            {
                // Sources are tried in order: OriginalExtension, then the text after the slash in
                // ContentType (e.g. "png" from "image/png"), then the extension of
                // OriginalFilename; each later step runs only while the result is still the enum's
                // default.
                var type = FileType.Unknown;

                if (!string.IsNullOrEmpty(OriginalExtension))
                {
                    type = FilesEx.GetFileTypeByExtension(OriginalExtension);
                }

                if (type == default && !string.IsNullOrEmpty(ContentType))
                {
                    var groups = Regex.Match(ContentType, @"^([\w]+)/([\w]+)$");

                    if (!groups.Success || groups.Length == 3 || !string.IsNullOrEmpty(groups.Groups[2].Name))
                    {
                        type = FilesEx.GetFileTypeByExtension(groups.Groups[2].Value);
                    }
                }

                if (type == default && !string.IsNullOrEmpty(OriginalFilename) && OriginalFilename.Contains("."))
                {
                    type = FilesEx.GetFileTypeByExtension(System.IO.Path.GetExtension(OriginalFilename));
                }

                return type;
            }
        }

        /// <summary>
        /// Only Id, Hash, FileSize and OwnerId are copied; name, extension and content type stay as
        /// they were. A null argument throws NullReferenceException.
        /// </summary>
        public void SetRemoteInfoFrom(StoredFileInfo infoData)
        {
            Id = infoData.Id;
            Hash = infoData.Hash;
            FileSize = infoData.FileSize;
            OwnerId = infoData.OwnerId;
        }
    }
}
