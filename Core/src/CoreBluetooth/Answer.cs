/*
 * Turns one received frame into an answer. The fixed FAULT, ERROR and ACKOK frames from Const are
 * checked first, and a match sets only its own flag; any other frame must be Const.AnswerLenght
 * bytes long and end in Const.End to fill Type, X, Y and Z. Otherwise FormatError is set and the
 * bytes are kept in Raw.
 */
using Core.Extensions;
using CoreBluetooth.Interfaces;
using System;


namespace CoreBluetooth
{
    public class Answer : IAnswer
    {
        public byte Type { get; private set;}
        public byte X { get; private set;}
        public byte Y { get; private set;}
        public byte Z { get; private set;}
        public bool Error { get; private set; }
        public bool Fault { get; private set; }
        public bool Ackok { get; private set; }
        public bool FormatError { get; private set; }
        public byte[] Raw { get; private set; }

        public Answer(byte[] bytes)
        {
            if (bytes.Eq(Const.FAULT))
            {
                Fault = true;
                return;
            }
            if (bytes.Eq(Const.ERROR))
            {
                Error = true;
                return;
            }
            if (bytes.Eq(Const.ACKOK))
            {
                Ackok = true;
                return;
            }

            // The length test runs first, so a shorter array becomes a format error instead of
            // causing an index exception.
            if (bytes.Length == Const.AnswerLenght && bytes[4] == Const.End)
            {
                Type = bytes[0];
                X = bytes[1];
                Y = bytes[2];
                Z = bytes[3];
            }
            else
            {
                FormatError = true;
                Raw = bytes;
            }
        }

        public override string ToString()
        {
            return $"[Answer: Type={Type}, X={X}, Y={Y}, Z={Z}, Error={Error}, Ackok={Ackok}, FormatError={FormatError}, Row={Raw.ToStr()}]";
        }
    }
}
