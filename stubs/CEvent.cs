// Stand-in of the native-dialog plug-in's event type, which DataEventHandlerFunction carries.
// Nothing implements or calls IDispatcher, so the type is all that is needed.
public class CEvent {
}
