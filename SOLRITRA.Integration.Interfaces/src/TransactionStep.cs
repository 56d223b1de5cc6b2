namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// What the terminal shows while a transaction is in progress.
  /// </summary>
  public enum TransactionStep
  {
    Connecting,
    ConnectingMade,
    Approved,
    Declined,
    InsertCard,
    CardError,
    ProcessingError,
    RemoveCard,
    TryAgain,
    PresentCard,
    RepresentCard,
    CardNotSupported,
    PresentOnlyOneCard,
    PleaseWait,
    BadSwipe,
    CardExpired,
    DeclinedByCard,
    PinEntry,
    CashbackAmountEntry,
    PaperOut
  }
}
