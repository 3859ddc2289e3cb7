using System;
using Xunit;
namespace ResidentEvilWindowsMobile.Tests {
public class Smoke { [Fact] public void T() { var f = new ResidentEvilWM(); f.run(); } }
}
