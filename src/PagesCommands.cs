/*
 * Defines one shared routed command, EscapeFromKeyboard, which the static constructor creates with
 * the Escape key as its input gesture.
 */
using System.Windows.Input;

namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public class PagesCommands
    {
        static PagesCommands()
        {
            InputGestureCollection inputs = new InputGestureCollection();
            inputs.Add(new KeyGesture(Key.Escape));
            EscapeFromKeyboard = new RoutedCommand("EscapeFromKeyboard", typeof(PagesCommands), inputs);
        }

        public static RoutedCommand EscapeFromKeyboard;
    }
}
