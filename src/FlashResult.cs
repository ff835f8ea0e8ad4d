/// <summary>
/// ErrorNone is the success value; every other member names the step that failed.
/// </summary>
public enum FlashResult
{
  ErrorNone,
  ErrorFileNotFound,
  ErrorCannotReadFile,
  ErrorFileLengthError,
  ErrorChecksumMismatch,
  ErrorCannotOpenComLine,
  ErrorCannotTransferFile,
  ErrorWrongFileType,
  ErrorUnexpectedResponse,
  ErrorCannotStartUpload,
  ErrorCannotStartCompare,
  ErrorCannotConfigure,
  ErrorNoStartAck,
  ErrorBlockNotAcknowledged,
  ErrorCannotFinishUpload
}
