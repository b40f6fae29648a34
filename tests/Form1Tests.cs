using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

/// <summary>
/// Each job run from the window, through Communication, on the stand-ins of stubs/.
/// </summary>
public class Form1Tests
{
    /// <summary>
    /// Pumps the window's messages until the condition holds, closing each "Success" box that the
    /// port's thread shows; a broken job fails after ten seconds instead of hanging.
    /// </summary>
    private static void waitFor(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "the job did not finish");
            Application.DoEvents();
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Success" && f.Visible).ToList())
                box.Invoke(new Action(box.Close));
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Waits for the menu that the handshake's Enter brings, so that no reply is left over for the
    /// next operation.
    /// </summary>
    private static void connect(Form1 form)
    {
        form.portList.SelectedIndex = 0;
        form.baudList.SelectedIndex = 1;
        form.display.Clear();
        form.connect.PerformClick();
        waitFor(() => form.display.Text.Contains("0. Quit."));
    }

    private static Form1 connected()
    {
        Form1 form = new Form1();
        form.Show();
        connect(form);
        return form;
    }

    private static void run(Button button)
    {
        button.PerformClick();
        waitFor(() => button.Enabled);
    }

    [Fact]
    public void windowListsPortsAndBaudRates()
    {
        using (Form1 form = new Form1())
        {
            form.Show();
            Assert.Equal(new object[] { "4800", "9600", "14400" }, form.baudList.Items.Cast<object>());
            Assert.Equal(new Communication().getPortNames(), form.portList.Items.Cast<string>());
        }
    }

    [Fact]
    public void connectHandshakesAndEnablesButtons()
    {
        using (Form1 form = new Form1())
        {
            form.Show();
            Assert.False(form.read.Enabled || form.write.Enabled || form.clear.Enabled);
            connect(form);
            Assert.True(form.read.Enabled && form.write.Enabled && form.clear.Enabled);
            Assert.Contains("mode.\n", form.display.Text);
        }
    }

    [Fact]
    public void writeThenReadGivesTheInputsBackWithoutCommasOrLineBreaks()
    {
        using (Form1 form = connected())
        {
            TextBox[] inputs = { form.contactNumber1, form.contactNumber2, form.contactNumber3, form.controlCenterNumber,
                form.smsMessageCenter, form.gprsDial, form.apn, form.gprsUser, form.gprsPass, form.tid, form.serverName,
                form.serverPort, form.speedLimit };
            for (int i = 0; i < inputs.Length; i++)
                inputs[i].Text = "a," + i + "\r\nb";
            run(form.write);
            foreach (TextBox input in inputs)
                input.Text = string.Empty;
            run(form.read);
            Assert.Equal(Enumerable.Range(0, inputs.Length).Select(i => "a" + i + "b"), inputs.Select(input => input.Text));
        }
    }

    [Fact]
    public void clearThenReadEmptiesTheInputs()
    {
        using (Form1 form = connected())
        {
            form.contactNumber1.Text = "1";
            form.speedLimit.Text = "2";
            run(form.write);
            run(form.clear);
            run(form.read);
            Assert.Equal("", form.contactNumber1.Text);
            Assert.Equal("", form.speedLimit.Text);
        }
    }

    [Fact]
    public void disconnectThenConnectHandshakesAgain()
    {
        // Closing a link that is not open only resets it.
        new Communication().closePort();
        using (Form1 form = connected())
        {
            form.connect.PerformClick();
            Assert.Equal("Connect", form.connect.Text);
            Assert.False(form.read.Enabled || form.write.Enabled || form.clear.Enabled);
            connect(form);
            Assert.True(form.read.Enabled);
            Assert.Contains("mode.\n", form.display.Text);
        }
    }

    /// <summary>
    /// The unit's listing in the display window ends with the G2R, TRA, SUDP and TOW values it kept.
    /// </summary>
    [Theory]
    [InlineData("UDP", true, "5,6,1,1,30,10\n===")]
    [InlineData("TCP", false, "5,6,0,0\n===")]
    public void protocolAndTowChooseTheirCommands(string protocol, bool tow, string listing)
    {
        using (Form1 form = connected())
        {
            form.g2r.Text = "5";
            form.tra.Text = "6";
            form.protocol.SelectedItem = protocol;
            form.tow.Checked = tow;
            run(form.write);
            run(form.read);
            Assert.Contains(listing, form.display.Text);
        }
    }
}
