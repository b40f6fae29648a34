namespace WindowsFormsApplication1
{
    /// <summary>
    /// The window's settings, as writeConfiguration turns them into the unit's commands.
    /// </summary>
    struct writeStruct
    {
        public string ContactNumber1, ContactNumber2, ContactNumber3, ControlCenterNumber, SMSMessageCenter;
        public string GPRSDial, APN, GPRSUser, GPRSPass, TID, ServerName, ServerPort, SpeedLimit;
        public string G2R, TRA, Protocol;
        public bool TOW;
    }
}
