/*
 * Runs the console entry point with scripted standard input and captured standard output, then
 * checks the story lines, the chosen option's reply, the phone-call log and the final ending. The
 * real console reader and writer are put back in the finally block, so later tests keep them even
 * if Main throws.
 */
using System;
using System.IO;
using Xunit;

public class ExampleTests : EngineTest
{
    [Fact]
    public void TheStartPlaysTheStoryFromTypedInputThenFromTheEndOfInput()
    {
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        try
        {
            // Two lines, the second option, then the end of input makes the awaited call.
            Console.SetIn(new StringReader("\n\n2\ncall nobody\n"));
            Console.SetOut(output);
            Program.Main();
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        string text = output.ToString();
        Assert.Contains("C: His phone is off. Will you help me find him?", text);
        Assert.Contains("2) Let's wait one more day.", text);
        Assert.Contains("A: Let's wait. ...No, I'd better call his father.", text);
        Assert.DoesNotContain("I'll ring his father right away.", text);
        Assert.Contains("PhoneCallManager: Player initiated call to nobody", text);
        Assert.Contains("GameFlow: Player called char_father_b. Resuming flow.", text);
        // Trimming before EndsWith makes the ending the last thing printed, after the call has
        // resumed the flow.
        Assert.EndsWith("GAME OVER - Ending: Ch1_Alone (B's father and A search on their own.)", text.Trim());
    }
}
