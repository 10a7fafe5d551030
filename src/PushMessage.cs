/*
 * Supplies the fixed list of local notification messages: three definitions, at delays of one,
 * three and seven days, built fresh on every call.
 */
using System.Collections;
using System.Collections.Generic;

public class PushMessage
{
    public static IEnumerable<Definition> ReadDefinitions()
    {
        List<Definition> definitions = new List<Definition>();
        		// TimerModel.Days converts days to seconds: Days(1) is 86400, Days(3) is 259200
        		// and Days(7) is 604800.
        		definitions.Add(new Definition(delaySeconds: TimerModel.Days(1), message: "お兄ちゃんさみしがってるよー！"));
        		definitions.Add(new Definition(delaySeconds: TimerModel.Days(3), message: "扱いが全然ちがああああう！！"));
        		definitions.Add(new Definition(delaySeconds: TimerModel.Days(7), message: "・・・いいの？野放しにして・・・・"));
        return definitions;
    }

    /// <summary>
    /// Pairs a delay in seconds with the message text, as LocalPush passes them to Schedule.
    /// </summary>
    public struct Definition
    {
        public int delaySeconds;
        public string message;

        public Definition(int delaySeconds, string message)
        {
            this.delaySeconds = delaySeconds; this.message = message;
        }
    }
}
