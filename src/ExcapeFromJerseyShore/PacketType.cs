namespace Avatar_Jetpack
{
    /// <summary>
    /// Kinds of packet NetworkManager sends; written and read as a byte.
    /// </summary>
    public enum PacketType : byte
    {
        FireArrowPacket,
        AvatarPacket,
    }
}
