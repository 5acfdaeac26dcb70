/*
 * Extends stored file metadata with a storage path and an upload time read from "uploadedAt", and
 * keys items by the file Id. Mock builds a fixed sample instance whose filename suffix and
 * extension follow the requested FileType, Jpg when none is given.
 */
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    public class ExtendedFileInfo: StoredFileInfo, IItemModel<Guid>
    {
        public string StoragePath { get; set; }

        [JsonPropertyName("uploadedAt")]
        public DateTimeOffset UploadUtc { get; set; }

        [JsonIgnore]
        public Guid Key => Id;

        public static ExtendedFileInfo Mock(FileType type = FileType.Jpg) => new ()
        {
            Id = Guid.Parse("21a88736-e872-46ef-8653-651cfc281ae5"),
            ContentType = "application/pdf",
            OriginalFilename = $"342215765-regular-expressions-cheat-sheet-SampleAuthor-pdf{FilesEx.GetExtension(type)}",
            OriginalExtension = FilesEx.GetExtension(type),
            UploadUtc = DateTimeOffset.FromUnixTimeMilliseconds(1628702868770),
            OwnerId = Guid.Parse("2807a158-9c0e-48c4-acbe-f184cf52a916"),
            Hash = "10609281340250577234"
        };
    }
}
