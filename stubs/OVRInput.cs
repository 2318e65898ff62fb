// Stand-in for the Oculus input API (OVRInput), a device: the controller's connection and buttons
// are set by the host.
using System.Collections.Generic;

public static class OVRInput
{
    public enum Controller { None, RTrackedRemote }

    public enum Button { PrimaryIndexTrigger, PrimaryTouchpad, Back }

    public static Controller                connectedController = Controller.None;
    public static readonly HashSet<Button>  pressedButtons = new HashSet<Button>();

    public static bool IsControllerConnected(Controller controller)
    {
        return controller != Controller.None && controller == connectedController;
    }

    public static bool Get(Button button)
    {
        return pressedButtons.Contains(button);
    }
}
