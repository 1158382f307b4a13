/*
 * The argument of a DataEventHandlerFunction; it carries nothing.
 */
public class CEvent
{
}
