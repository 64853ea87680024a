using System;
using System.Collections.Concurrent;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Site.Tests
{
    /// <summary>
    /// Things several tests share within one run against one database. The unlicensed site allows 20 users
    /// (the 21st still passes) and one storage device, so tests reuse these instead of making their own.
    /// </summary>
    public static class Fixture
    {
        public const string Password = "secret1";
        private static readonly ConcurrentDictionary<string, bool> Members = new ConcurrentDictionary<string, bool>();

        /// <summary>Registers the member once (through JoinIn/JoinIned) and returns a browser signed in as him.</summary>
        public static Browser Member(string Username)
        {
            Members.GetOrAdd(Username, name =>
            {
                Browser Guest = new Browser();
                string Form = Guest.Get("Main/Member/JoinIn.aspx");
                string Result = Guest.Post("Main/Member/JoinIned.aspx", ("Username", name), ("Password", Password), ("Sex", "1"),
                    ("Email", name + "@localhost"), ("VerityId", Browser.VerityId(Form)));
                Assert.True(Result.Contains("注册成功") || Result.Contains("已被使用"), Result);
                return true;
            });
            Browser Member = new Browser();
            Member.SignIn(Username, Password);
            return Member;
        }
    }
}
