namespace TeltaVo.Model.Contacts.Messages
{
    /// <summary>
    /// Should be used on NetworkMessage objects which want the sender of this particular message
    /// </summary>
    public interface INeedsSenderInfo
    {
        /// <summary>
        /// Receives the contact that sent this message.
        /// </summary>
        void setSender(Contact contact);
    }
}
