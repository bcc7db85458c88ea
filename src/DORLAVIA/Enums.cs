namespace DORLAVIA
{
    public enum Mode
    {
        Classic,
        Level,
        OneHundred
    }

    public enum LBType
    {
        World,
        Friend
    }

    /// <summary>
    /// Who opened the shop, so closing it can return there.
    /// </summary>
    public enum PopupShopObjRaise
    {
        Continue,
        Playing
    }

    public enum RewardType
    {
        Ruby,
        AddBall,
        Lightning,
        Undo
    }

    [System.Serializable]
    public class Reward
    {
        public RewardType type;
        public int Amount;
    }
}
