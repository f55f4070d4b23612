using CoreBluetooth.Extensions;
using System;

namespace CoreBluetooth.Device
{
    /// <summary>
    /// Parses one ASCII reply of the pump on its read/write characteristic (not the cover's
    /// CoreBluetooth.Answer). A reply repeats the head of the command it answers, "!" + type +
    /// address, then an optional "#value" and a closing carriage return, e.g. "!WI040#00016\r";
    /// an error reply is "!ER" + a CmdError code, e.g. "!ER404\r". Anything else is a
    /// CmdError.FormatError.
    /// </summary>
    public class Answer
    {
        public string Error { get; private set; } = CmdError.None;
        public AnswerType Type { get; private set; }
        public string Addr { get; private set; }

        public Answer(string message)
        {
            var text = (message.TrimNull() ?? "").Trim();

            if (text.StartsWith("!ER", StringComparison.Ordinal))
            {
                var code = text.Substring(3);
                Error = code.Length > 0 ? code : CmdError.Err;
                return;
            }

            // The type must be one of the AnswerType names; numbers are not accepted as types.
            var type = text.Length >= 6 && text[0] == '!' ? text.Substring(1, 2) : null;
            if (type == null || !Enum.IsDefined(typeof(AnswerType), type))
            {
                Error = CmdError.FormatError;
                return;
            }

            Type = (AnswerType)Enum.Parse(typeof(AnswerType), type);
            Addr = text.Substring(3, 3);
        }
    }
}
