/*
 * What an ActionModule does, for the action key UI and the detector: a plain action, one that needs
 * an object or a hat, a dialogue (with or without an object), buying, a zipline.
 */
public enum ActionTypeEnum
{
    DEFAULT,
    DEFAULT_WITHOBJECT,
    DEFAULT_WITHHAT,
    DIALOGUE,
    DIALOGUE_WITHOBJECT,
    BUY,
    ZIPLINE
}
