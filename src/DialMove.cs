/*
 * Who walks up to whom when a dialogue starts: nobody (both face each other), nobody and nobody
 * turns, the talker, or the listener.
 */
public enum DialMove
{
    None,
    NoneAndNoDirection,
    Talker,
    Listener
}
