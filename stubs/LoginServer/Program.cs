// Stand-in for the company web API's Login (sign-in) service, on 127.0.0.1:5080. It answers from
// accounts.txt beside it (company code, user name, password, one account a line); the ApiKey is not checked.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;

var accounts = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "accounts.txt")).Select(line => line.Split(' ')).ToList();
var app = WebApplication.Create(args);
app.MapGet("/bm-webapi/Login", (string companyCode, string username, string password) =>
    !accounts.Any(a => a[0] == companyCode) ? "0"
    : !accounts.Any(a => a[0] == companyCode && a[1] == username) ? "1"
    : !accounts.Any(a => a[0] == companyCode && a[1] == username && a[2] == password) ? "2"
    : "3");
app.Run("http://127.0.0.1:5080");
