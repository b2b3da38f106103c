/*
 * Queues the notifications shown in the corner (main objective, trophy found) and hands them one at a
 * time to the NotificationUI, each once the previous one has been hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationsManager : MonoBehaviour
{
    public static NotificationsManager S;

    public NotificationUI notificationUI;

    public enum DialogueSheetType
    {
        DIALOGUE,
        STATIC
    }

    [System.Serializable]
    public class NotificationMessage
    {
        public bool WithTitle;
        public string TitleID;
        public string TextID;
        public DialogueSheetType DialSheetType;
        public dialogueSO DialogueSheet;
        public staticDialSO StaticDialogueSheet;
    }

    readonly Queue<NotificationMessage> pending = new Queue<NotificationMessage>();

    void Awake()
    {
        S = this;
    }

    public void AddNotification(string TitleID, string TextID, staticDialSO dialogueSheet)
    {
        pending.Enqueue(new NotificationMessage
        {
            WithTitle = true,
            TitleID = TitleID,
            TextID = TextID,
            DialSheetType = DialogueSheetType.STATIC,
            StaticDialogueSheet = dialogueSheet
        });
    }

    void Update()
    {
        if (pending.Count == 0 || notificationUI == null || notificationUI.enabled)
        {
            return;
        }
        notificationUI.SetText(pending.Dequeue());
        notificationUI.Launch();
    }
}
