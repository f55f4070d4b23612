/*
 * Answer kinds backed by int, numbered 0 to 3 in declared order.
 */
namespace CoreBluetooth
{
    public enum AnswerType : int
    {
        RI
        ,
        WI
        ,
        RS
        ,
        WS
    }
}
