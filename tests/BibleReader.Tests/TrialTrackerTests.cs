using System;
using App.Records;
using DocumentModel;
using TrialStorage;
using Xunit;

namespace BibleReader.Tests
{
  public class TrialTrackerTests
  {
    // 32 characters give RijndaelHelper its 16-byte key and IV.
    private const string PRODUCT_KEY = "0123456789abcdef0123456789abcdef";

    [Fact]
    public void ValidateRecordsRefusesMachineIdAndGarbage()
    {
      DocumentInfo info = new DocumentInfo();
      info.Version = "1.0";
      info.SetOwner("Ann");
      // This computer's name: enough for ValidateRecords to take a licence as this machine's.
      info.SetLabel(Environment.MachineName);
      info.Tag = new string[0];
      string machineId = (string)RecordSerializer.SerializeRecord(info, PRODUCT_KEY);

      Assert.Throws<Exception>(() => TrialTracker.ValidateRecords(machineId, PRODUCT_KEY));
      Assert.Throws<Exception>(() => TrialTracker.ValidateRecords("not a license", PRODUCT_KEY));
    }
  }
}
