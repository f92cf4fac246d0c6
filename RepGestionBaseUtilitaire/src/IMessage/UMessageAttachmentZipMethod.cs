/*
 * Choices for how a message attachment is packed: automatic, uncompressed, or zipped.
 */
namespace RepGestionBase.Utilitaire.IMessage
{
    public enum UMessageAttachmentZipMethod
    {
        Auto,
        NoCompression,
        Zip
    }
}
