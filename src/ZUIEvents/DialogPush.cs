/*
 * Event types for dialog push and pop, each with a start and a finish variant carrying the dialog
 * name. Each Create(string) overload takes an instance from the parameterless Create and fills in
 * dialogName before returning it.
 */
namespace ZUIEvents
{
    public class DialogPush : ZGameEventBase<DialogPush>
    {
        public string dialogName;
        public static DialogPush Create(string dialogName)
        {
            // The name is written after the parameterless Create returns, so any value it leaves
            // in dialogName is overwritten.
            DialogPush e = DialogPush.Create();
            e.dialogName = dialogName;
            return e;
        }
    }
    public class DialogPushFinish : ZGameEventBase<DialogPushFinish>
    {
        public string dialogName;

        public static DialogPushFinish Create(string dialogName)
        {
            DialogPushFinish e = DialogPushFinish.Create();
            e.dialogName = dialogName;
            return e;
        }
    }
    public class DialogPop : ZGameEventBase<DialogPop>
    {
        public string dialogName;
        public static DialogPop Create(string dialogName)
        {
            DialogPop e = DialogPop.Create();
            e.dialogName = dialogName;
            return e;
        }
    }
    public class DialogPopFinish : ZGameEventBase<DialogPopFinish>
    {
        public string dialogName;
        public static DialogPopFinish Create(string dialogName)
        {
            DialogPopFinish e = DialogPopFinish.Create();
            e.dialogName = dialogName;
            return e;
        }
    }
}
