// The self-care REST API of the stand-in, as the app's RestService, BusinessManager and LoginManager call it.
// Data is the seed's JSON trees, shaped like the app's models and changed in place.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Selfcare
{
    public static partial class SelfcareServer
    {
        const int Ok = 0, Failed = 1, Declined = 2, Insufficient = 1000;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>A call made with a session token: the customer and the access number chosen at login.</summary>
        class Call
        {
            public JObject User;
            public string AccessNo;
            public HttpRequest Request;
            public JToken Body;
            public string Arg(string name) => (string)Request.RouteValues[name];
            public string Q(string name) => Request.Query[name];
            public JArray List(string name) => (JArray)User[name];
            public string B(string name) => (string)Body[name];
        }

        static void MapApi(WebApplication app, State s)
        {
            var sessions = s.Sessions;
            var rsa = new Dictionary<string, RSA>();
            var orders = new Dictionary<string, JObject>();

            // "user:password:accessNo:version:release:lang"; "sessionId:rsa(base64 of it)" when the RSA switch is on.
            string[] Credentials(HttpRequest r, out IResult error)
            {
                var parts = BasicAuth(r).Split(':');
                error = null;
                if (parts.Length == 2)
                {
                    if (!rsa.TryGetValue(parts[0], out var key))
                    {
                        error = Code(401, 471);
                        return null;
                    }
                    var plain = Encoding.UTF8.GetString(key.Decrypt(Convert.FromBase64String(parts[1]), RSAEncryptionPadding.Pkcs1));
                    parts = Encoding.UTF8.GetString(Convert.FromBase64String(plain)).Split(':');
                }
                parts = parts.Concat(new string[6]).ToArray();
                var user = s.Customer(parts[0]);
                if (user != null && s.AccessTokens.TryGetValue(parts[1] ?? "", out var t) && t.User == user)
                {
                    error = t.Expires < DateTime.UtcNow ? Code(401, 477) : null;
                }
                else if (user == null || (string)user["password"] != parts[1])
                {
                    error = Code(401, 460);
                }
                return parts;
            }

            app.MapGet("/auth/services/v1", (HttpRequest r) => Locked(s, () =>
            {
                var c = Credentials(r, out var error);
                if (error != null) return error;
                var user = s.Customer(c[0]);
                var account = (string)user["personalDetails"]["id"];
                var list = (bool?)user["locked"] == true ? new JArray() : new JArray(user["services"].Select(v => new JObject
                {
                    ["identifier"] = v["identifier"], ["tariffName"] = v["tariffName"], ["accountNo"] = account, ["accountNoDisplay"] = account, ["accessNo"] = v["accessNo"],
                    ["accessNoDisplayText"] = v["accessNo"], ["isAccessNoDisplayType"] = true, ["serviceType"] = v["code"], ["costingStartDate"] = v["costingStartDate"]
                }));
                return Json(new JObject { ["authServices"] = list, ["lockOutSeconds"] = (bool?)user["locked"] == true ? user["lockOutSeconds"] ?? 900 : 0 });
            }));

            app.MapGet("/auth/login/v1", (HttpRequest r) => Locked(s, () =>
            {
                var c = Credentials(r, out var error);
                if (error != null) return error;
                var user = s.Customer(c[0]);
                if ((bool?)user["locked"] == true) return Code(401, 461);
                if (Version.TryParse(c[4], out var release) && release < Version.Parse((string)s.Data["minimumReleaseNumber"])) return Results.StatusCode(426);
                if (Service(user, c[2]) == null) return Code(401, 460);
                var token = NewId();
                sessions[token] = (user, c[2], DateTime.UtcNow.AddSeconds(s.TokenLifetime));
                return Json(new JObject { ["token"] = new JObject { ["token"] = token, ["serviceOnlyFlag"] = user["serviceOnlyFlag"] ?? "0" }, ["name"] = Name(user) });
            }));

            app.MapPost("/auth/session/v1", () => Locked(s, () =>
            {
                var id = NewId();
                rsa[id] = RSA.Create(2048);
                return Json(new JObject { ["publicKey"] = Convert.ToBase64String(rsa[id].ExportSubjectPublicKeyInfo()), ["sessionId"] = id });
            }));
            app.MapDelete("/auth/session/v1/{id}", (string id) => Locked(s, () => rsa.Remove(id) ? Results.NoContent() : Results.NotFound()));

            // Test-only: card payments (stored card or hosted gateway) go through only while a test has set this.
            app.MapPost("/test/payments/paid", async (HttpRequest r) =>
            {
                var body = await Body(r);
                return Locked(s, () => Json(new JObject { ["paid"] = s.CardPaymentsPaid = (bool?)body["paid"] ?? false }));
            });

            void Map(string method, string path, Func<Call, IResult> handler)
            {
                app.MapMethods(path, new[] { method }, async (HttpRequest r) =>
                {
                    var body = method == "GET" ? null : await Body(r);
                    return Locked(s, () => sessions.TryGetValue(BasicAuth(r).Split(':')[0], out var t) && t.Expires > DateTime.UtcNow
                        ? handler(new Call { User = t.User, AccessNo = t.AccessNo, Request = r, Body = body }) : Code(401, 477));
                });
            }
            IResult R(int code) => Json(new JObject { ["responseCode"] = code, ["messages"] = new JArray() });
            IResult Found(JToken t) => t == null ? Results.NotFound() : Json(t);

            Map("GET", "/config/v1", c => Json(s.Data["config"]));
            Map("GET", "/user/details/v1", c => Json(new JObject { ["user"] = c.User["personalDetails"] }));
            Map("GET", "/services/v1", c => Json(new JObject { ["services"] = c.User["services"] }));
            Map("GET", "/services/v1/{accessNo}", c => Found(Service(c.User, c.Arg("accessNo")) is JObject v ? new JObject { ["services"] = new JArray(v) } : null));
            Map("GET", "/bills/v1", c => Json(new JObject { ["bills"] = c.User["bills"] }));
            Map("GET", "/payments/v1", c => Json(new JObject { ["payments"] = c.User["payments"], ["paymentCard"] = c.User["paymentCard"] }));
            Map("GET", "/payments/card/v1", c => Json(c.User["paymentCard"] ?? new JObject()));
            Map("GET", "/issues/v1", c => Json(new JObject { ["issues"] = c.User["issues"] }));
            Map("GET", "/issues/types/v1", c => Json(s.Data["issueTypes"]));
            Map("GET", "/packages/v1/{uid}", c => Found(c.User["packages"][c.Arg("uid")]));
            Map("GET", "/network/services/v1/{accessNo}", c => Found(Service(c.User, c.Arg("accessNo")) == null ? null
                : c.User["networkServices"][c.Arg("accessNo")] ?? new JObject { ["messages"] = new JArray(), ["topLevelServices"] = new JArray() }));
            Map("GET", "/moreapps/v1", c => Json(s.Data["moreApp"]));
            Map("GET", "/usage/filters/v1", c => Json(s.Data["filters"][c.Q("bill") == "true" ? "bill" : "balance"]));
            Map("GET", "/bills/v1/{billId}/pdf", c => Bill(c) is JToken b && (bool?)b["isPdfAvailable"] == true
                ? Results.Bytes(BillPdf(c.User, b), "application/pdf", b["id"] + ".pdf") : Results.NotFound());
            Map("GET", "/usage/balance/v1/{serviceUid}/{balanceUid}", c => c.User["services"].Where(v => (string)v["id"] == c.Arg("serviceUid")).SelectMany(Balances)
                .FirstOrDefault(b => (string)b["uniqueId"] == c.Arg("balanceUid")) is JObject balance
                ? Usage(c, c.List("usage").Where(u => (string)u["serviceUid"] == c.Arg("serviceUid") && (string)u["balanceUid"] == c.Arg("balanceUid")), balance["usageFromDate"], null)
                : Results.NotFound());
            Map("GET", "/usage/billed/v1/{billId}", c => Bill(c) is JToken b ? Usage(c, c.List("usage").Where(u => (string)u["billId"] == c.Arg("billId")), b["prevBillDate"], b["billDate"]) : Results.NotFound());
            Map("GET", "/services/gift/v1/{accessNo}", c =>
            {
                if (Service(c.User, c.Arg("accessNo")) != null) return Code(400, 478);
                var v = AnyService(s, c.Arg("accessNo"));
                if (v == null) return Code(400, 479);
                var boosts = Balances(v).SelectMany(b => b["availableBoostUps"]).Concat(v["serviceBoostUps"]).GroupBy(b => (string)b["tariffCode"]).Select(g => g.First());
                return Json(new JObject { ["serviceType"] = v["serviceType"], ["accessNo"] = v["accessNo"], ["prepaid"] = v["prepaid"] ?? false, ["boostUpList"] = new JArray(boosts) });
            });
            Map("GET", "/balance/transfer/v1/{accessNo}", c => R(Transferable(AnyService(s, c.Arg("accessNo")), c.AccessNo) ? Ok : Failed));

            // The hosted card gateway: one order per payment page. mastercard: the page's HTML, which opens the gateway's page;
            // cybersource: the form the app signs again (keyed by its "signature") and posts to cyberSourceUrl, the page.
            IResult Order(Call c, decimal amount, string description)
            {
                var id = NewId();
                var key = NewId();
                orders[id] = new JObject { ["user"] = c.User["username"], ["amount"] = amount, ["description"] = description, ["successIndicator"] = NewId(), ["paid"] = false, ["key"] = key };
                var page = c.Request.Scheme + "://" + c.Request.Host + "/gateway/v1/" + id;
                var pd = c.User["personalDetails"];
                var form = new Dictionary<string, string>
                {
                    ["reference_number"] = id, ["transaction_type"] = "sale", ["currency"] = "EUR", ["amount"] = amount.ToString("0.00", Inv), ["locale"] = "en-ie",
                    ["access_key"] = "selfcare", ["profile_id"] = "selfcare", ["merchant_id"] = "pelrevel", ["payment_method"] = "card", ["bill_to_forename"] = (string)pd["name2"],
                    ["bill_to_surname"] = (string)pd["name1"], ["bill_to_email"] = (string)pd["billingEmailAddress"], ["bill_to_address_line1"] = (string)pd["billingAddress"],
                    ["bill_to_address_city"] = "", ["bill_to_address_postal_code"] = "", ["bill_to_address_state"] = "", ["bill_to_address_country"] = "IE"
                };
                form["signed_field_names"] = string.Join(",", form.Keys.Concat(new[] { "transaction_uuid", "signed_date_time", "signed_field_names" }));
                form["signature"] = key;
                return Json(new JObject
                {
                    ["hostedPageHTML"] = Page("Card payment", "<meta http-equiv=\"refresh\" content=\"0;url=" + page + "\"/>"), ["orderId"] = id,
                    ["successIndicator"] = orders[id]["successIndicator"], ["cyberSourceUrl"] = page,
                    ["signedData"] = string.Join("&", form.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value ?? "")))
                });
            }
            bool Paid(Call c) => orders.Remove(c.B("orderId") ?? "", out var o) && (string)o["user"] == (string)c.User["username"] && (bool)o["paid"];
            Map("GET", "/boostups/hosted/v1", c => Boost(s, c.Q("tariffCode"), c.Q("tariffSx")) is JObject b ? Order(c, (decimal)b["charge"], (string)b["productName"]) : Results.NotFound());
            Map("GET", "/payments/hosted/v1", c => Order(c, decimal.Parse(c.Q("amount"), Inv), c.Q("description")));
            app.MapGet("/gateway/v1/{id}/{outcome?}", (string id, string outcome) => Locked(s, () => orders.TryGetValue(id, out var o) || outcome != null
                ? Results.Content(outcome != null ? Page(outcome == "complete" ? "Payment complete" : outcome == "error" ? "Payment declined" : "Payment cancelled", "")
                    : Page("Card payment", "<p>" + System.Net.WebUtility.HtmlEncode((string)o["description"]) + ": EUR " + ((decimal)o["amount"]).ToString("0.00", Inv)
                    + "</p><form method=\"post\" action=\"/gateway/v1/" + id + "/pay\"><input id=\"pay\" type=\"submit\" value=\"Pay\"/></form><a id=\"cancel\" href=\"/gateway/v1/"
                    + id + "/canceled\">Cancel</a>"), "text/html", Encoding.UTF8) : Results.NotFound()));
            // The signed form opens the page when it carries the HMAC-SHA256 of its signed fields ("name=value,...") under the order's key.
            app.MapPost("/gateway/v1/{id}", async (string id, HttpRequest r) =>
            {
                var f = await r.ReadFormAsync();
                var signed = Encoding.UTF8.GetBytes(string.Join(",", f["signed_field_names"].ToString().Split(',').Select(n => n + "=" + f[n])));
                return Locked(s, () => !orders.TryGetValue(id, out var o) ? Results.NotFound()
                    : Results.Redirect("/gateway/v1/" + id + (f["signature"] == Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes((string)o["key"]), signed)) ? "" : "/error")));
            });
            // The gateway takes the card; billing pays the order only while the test switch is on, and says so when the app posts it.
            app.MapPost("/gateway/v1/{id}/pay", (string id) => Locked(s, () =>
            {
                if (!orders.TryGetValue(id, out var o)) return Results.NotFound();
                o["paid"] = s.CardPaymentsPaid;
                return Results.Redirect("/gateway/v1/" + id + "/complete?resultIndicator=" + o["successIndicator"]);
            }));

            // Boost-ups: credit, loyalty points, the invoice or a card pays; the receiving service's balance grows.
            int Pay(JObject payer, JObject service, JObject boost, bool byCredit, bool byLoyalty, bool byInvoice)
            {
                var charge = (decimal)boost["charge"];
                if (byLoyalty)
                {
                    var points = (decimal?)boost["loyaltyPointCharge"];
                    var loyalty = Balances(service).Concat(payer["services"].SelectMany(Balances)).FirstOrDefault(b => (string)b["balGroupCd"] == "LOYALTY");
                    if (points == null || loyalty == null) return Failed;
                    if (Num(loyalty, "remainingValue") < points) return Insufficient;
                    loyalty["remainingValue"] = (long)(Num(loyalty, "remainingValue") - points);
                }
                else if (byCredit)
                {
                    var credit = Credit(service);
                    if (credit == null || Num(credit, "remainingValue") < charge) return Insufficient;
                    credit["remainingValue"] = Num(credit, "remainingValue") - charge;
                }
                else if (byInvoice)
                {
                    payer["personalDetails"]["currentBalance"] = Num(payer["personalDetails"], "currentBalance") + charge;
                }
                else if (!s.CardPaymentsPaid)
                {
                    return Declined;
                }
                foreach (var v in payer["services"]) Totals(v);
                return Ok;
            }
            int Apply(JObject service, JObject boost)
            {
                var target = Balances(service).FirstOrDefault(b => b["availableBoostUps"].Any(x => (string)x["tariffCode"] == (string)boost["tariffCode"]))
                    ?? Balances(service).FirstOrDefault(b => (string)b["unitSystemCd"] == (string)boost["balUnitSysCd"] && "ALLOW BALANCE".Contains((string)b["balGroupCd"]));
                if (target == null) return Failed;
                var add = Num(boost, "addValue");
                target["initialValue"] = Num(target, "initialValue") + add;
                if ((string)target["accountCd"] == "PREALLOC")
                {
                    target["remainingValue"] = Num(target, "remainingValue") + add;
                    var now = DateTimeOffset.UtcNow;
                    ((JArray)(target["balanceInstances"] ??= new JArray())).Add(new JObject
                    {
                        ["fromDt"] = now.ToUnixTimeMilliseconds(), ["toDt"] = now.AddDays(30).ToUnixTimeMilliseconds(), ["initialValue"] = add, ["value"] = add, ["balGroupCd"] = target["balGroupCd"]
                    });
                }
                Totals(service);
                return Ok;
            }
            IResult BoostUp(Call c, JObject payingService, JObject receiving)
            {
                var boost = Boost(s, c.B("tariffCode"), c.B("tariffSuffix"));
                if (boost == null || payingService == null || receiving == null) return R(Failed);
                var paid = Pay(c.User, payingService, boost, Flag(c.Body["byCredit"]), Flag(c.Body["byLoyaltyPoints"]), Flag(c.Body["byInvoice"]));
                return R(paid != Ok ? paid : Apply(receiving, boost));
            }
            IResult Hosted(Call c, JObject receiving)
            {
                var boost = Boost(s, c.B("tariffCode"), c.B("tariffSuffix"));
                if (boost == null || receiving == null || !Paid(c)) return R(Declined);
                if (Flag(c.Body["storeCardYN"]))
                {
                    c.User["paymentCard"] = new JObject
                    {
                        ["cardNo"] = "************1111", ["cardName"] = Name(c.User).ToUpperInvariant(), ["cardType"] = "MASTERCARD",
                        ["expDate"] = DateTime.UtcNow.AddYears(3).ToString("yyyy-MM-dd 00:00:00"), ["cardUID"] = "CRD-" + s.NextUid++, ["billingAgreementId"] = "BA-" + s.NextUid++
                    };
                }
                return R(Apply(receiving, boost));
            }
            Map("POST", "/boostups/v1", c => BoostUp(c, Service(c.User, c.B("accessNo")), Service(c.User, c.B("accessNo"))));
            Map("POST", "/boostups/gift/v1", c => BoostUp(c, Service(c.User, c.B("donorAccessNo") ?? c.AccessNo), AnyService(s, c.B("accessNo"))));
            Map("POST", "/boostups/hosted/v1", c => Hosted(c, Service(c.User, c.B("accessNo"))));
            Map("POST", "/boostups/hosted/gift/v1", c => Hosted(c, AnyService(s, c.B("accessNo"))));

            // Bill payments, by the stored card or a paid gateway order: the amount owed goes down and the payment is listed first.
            IResult BillPayment(Call c, bool paid, decimal amount)
            {
                if (!paid) return R(Declined);
                c.User["personalDetails"]["currentBalance"] = Num(c.User["personalDetails"], "currentBalance") - amount;
                c.List("payments").Insert(0, new JObject { ["transDt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transAmount"] = amount, ["payCode"] = "CARD" });
                return R(Ok);
            }
            Map("POST", "/payments/v1", c => BillPayment(c, s.CardPaymentsPaid, Num(c.Body, "transAmount")));
            Map("POST", "/payments/hosted/v1/{orderId}", c => BillPayment(c, orders.Remove(c.Arg("orderId"), out var o) && (string)o["user"] == (string)c.User["username"]
                && (bool)o["paid"], (decimal?)o?["amount"] ?? 0));

            Map("POST", "/balance/transfer/v1", c =>
            {
                // The app sends the primary access number as the source; the balance's logical id says whose it is.
                bool Logical(JToken b) => b["balanceLogicalIds"]?.Any(i => (int)i == (int?)c.Body["balLogicIdFrom"]) == true;
                var source = c.User["services"].FirstOrDefault(v => Balances(v).Any(Logical));
                var target = AnyService(s, c.B("targetAccessNo"));
                var from = source == null ? null : Balances(source).FirstOrDefault(b => Logical(b) && (bool?)b["balanceTransferable"] == true);
                var to = from == null || !Transferable(target, (string)source["accessNo"]) ? null : Balances(target).FirstOrDefault(b =>
                    (string)b["unitSystemCd"] == (string)from["unitSystemCd"] && (string)b["balGroupCd"] == (string)from["balGroupCd"] && (string)b["accountCd"] == (string)from["accountCd"]);
                var amount = to == null ? 0 : Flag(c.Body["isCompleteTransfer"]) ? Num(from, "remainingValue") : Num(c.Body, "targetAmount");
                if (amount <= 0 || amount > Num(from, "remainingValue")) return R(Failed);
                from["remainingValue"] = Num(from, "remainingValue") - amount;
                to["remainingValue"] = Num(to, "remainingValue") + amount;
                Totals(source);
                Totals(target);
                return R(Ok);
            });

            // Package options: products added get a new equipment uid, products removed lose theirs; an upfront charge needs the stored card, paid.
            int Change(Call c, bool paidUpfront)
            {
                var products = c.User["packages"][c.B("packageUid")]?.SelectTokens("topLevelItems[*].compGroupsForProducts[*].products[*]").ToList();
                JToken Find(JToken p) => products?.FirstOrDefault(x => (string)x["productCode"] == (string)p["productCode"] && (string)x["compGroupCode"] == (string)p["compGroupCode"]);
                var added = (c.Body["includedProducts"] ?? new JArray()).Select(Find).ToList();
                var removed = (c.Body["excludedProducts"] ?? new JArray()).Select(Find).ToList();
                if (products == null || added.Concat(removed).Contains(null)) return Failed;
                var upfront = added.SelectMany(p => p["charges"] ?? new JArray()).Where(x => (bool?)x["upfront"] == true).Sum(x => Num(x, "tariffCharge"));
                var card = c.Body["upfrontPaymentsDetailItem"] as JObject;
                if (upfront > 0 && !paidUpfront && (card == null || (string)card["cardUid"] != (string)c.User["paymentCard"]?["cardUID"] || !s.CardPaymentsPaid)) return Declined;
                added.ForEach(p => p["equipUid"] = s.NextUid++);
                removed.ForEach(p => p["equipUid"] = 0);
                return Ok;
            }
            Map("POST", "/packages/v1", c => R(Change(c, false)));
            Map("POST", "/packages/hosted/v1", c => R(Paid(c) ? Change(c, true) : Declined));

            Map("POST", "/services/toggle/v1", c =>
            {
                var v = Service(c.User, c.B("accessNo"));
                if (v == null) return R(Failed);
                if (c.B("type") == "Renew") v["expired"] = false;
                v["recurEnabled"] = c.B("type") == "Renew" || Flag(c.Body["value"]);
                return R(Ok);
            });
            // A number longer than the 15 digits a phone number can have is not kept; the rest is, and the answer is 99 (partly saved).
            Map("PUT", "/user/details/v1", c =>
            {
                var names = new[] { "billMediaCd", "billingEmailAddress", "phoneNumber1", "phoneNumber2", "marketingConsent" };
                var kept = names.Where(name => !name.StartsWith("phone") || ((string)c.Body[name] ?? "").Length <= 15).ToList();
                foreach (var name in kept) c.User["personalDetails"][name] = c.Body[name];
                return R(kept.Count == names.Length ? Ok : 99);
            });
            Map("POST", "/spendcontrol/v1", c =>
            {
                var v = c.User["services"].FirstOrDefault(x => (long?)x["equipUid"] == (long?)c.Body["equipUid"]);
                var limit = v == null ? null : Balances(v).FirstOrDefault(b => (string)b["balGroupCd"] == "SPENDLMT" && (int?)b["balanceDefinitionId"] == (int?)c.Body["balDefineUid"]);
                if (limit == null || (bool?)limit["setByOperator"] == true) return R(Failed);
                limit["thresholdLimit"] = c.Body["spendLimit"];
                limit["initialValue"] = Num(c.Body, "spendLimit");
                return R(Ok);
            });

            JObject Reply(Call c, string message) => new JObject
            {
                ["responder"] = new JObject { ["name"] = Name(c.User), ["customer"] = true }, ["dateAndTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["message"] = message
            };
            Map("POST", "/issues/v1", c =>
            {
                var type = s.Data["issueTypes"].FirstOrDefault(t => (string)t["code"] == c.B("typeCode"));
                var text = (string)c.Body.SelectToken("replies[0].message");
                if (type == null || string.IsNullOrWhiteSpace(text)) return R(Failed);
                var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                c.List("issues").Add(new JObject
                {
                    ["id"] = c.List("issues").Select(i => (long)i["id"]).DefaultIfEmpty(9000).Max() + 1, ["typeDesc"] = type["description"], ["typeCode"] = type["code"],
                    ["raisedOnDt"] = now, ["lastUpdatedDt"] = now, ["replies"] = new JArray(Reply(c, text)), ["open"] = true, ["allowActions"] = true, ["allowReading"] = true,
                    ["serviceRelated"] = Flag(c.Body["serviceRelated"]), ["relatedId"] = c.Body["relatedId"]
                });
                return R(Ok);
            });
            Map("PUT", "/issues/v1", c =>
            {
                var issue = c.List("issues").FirstOrDefault(i => (long)i["id"] == (long?)c.Body["id"]);
                if (issue == null || (bool?)issue["allowActions"] != true || string.IsNullOrWhiteSpace(c.B("note"))) return R(Failed);
                if (Flag(c.Body["statusChange"])) issue["open"] = true;
                ((JArray)issue["replies"]).Add(Reply(c, c.B("note")));
                issue["lastUpdatedDt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                return R(Ok);
            });

            Map("POST", "/network/services/v1", c =>
            {
                var v = Service(c.User, c.B("accessNo"));
                var action = (bool?)v?["frozen"] == true ? null : c.User["networkServices"][c.B("accessNo")]?.SelectTokens("topLevelServices[*].actions[*]")
                    .FirstOrDefault(a => (string)a["operationCode"] == c.B("operationCode"));
                var values = (c.Body["namedParams"] ?? new JArray()).Select(p => (Def: action?["paramDefs"]?.FirstOrDefault(d => (string)d["name"] == (string)p["name"]), Value: (string)p["value"])).ToList();
                if (action == null || values.Any(p => p.Def == null)) return R(Failed);
                foreach (var (def, value) in values.Where(p => (string)p.Def["name"] != "{PASSWORD}"))
                {
                    // A reference type comes as its item's key; the app shows and keeps the item's value.
                    def["currentValue"] = def["referenceDataTypeList"]?.FirstOrDefault(r => (string)r["key"] == value)?["value"] ?? value;
                    if ((string)def["referenceDataTypeCode"] != "boolean") continue;
                    var on = ((string)s.Data["config"]["switchUIControlEnablingKeys"]).Split(',').Contains((value ?? "").ToLowerInvariant());
                    action["isSet"] = new JObject { ["intValue"] = on ? 1 : 0, ["booleanValue"] = on, ["variantType"] = 1 };
                }
                return R(Ok);
            });
        }

        /// <summary>
        /// One usage tab, filtered, sorted and paged by the app's query; 204 when nothing matches at offset 0. The date presets
        /// are the period: the bill's, or from the balance's usage start.
        /// </summary>
        static IResult Usage(Call c, IEnumerable<JToken> records, JToken from, JToken to)
        {
            var all = records.Where(u => (string)u["type"] == c.Q("type")).ToList();
            long? Date(string name, int days) => DateTime.TryParseExact(c.Q(name), "dd/MM/yyyy", Inv, DateTimeStyles.AssumeUniversal, out var d)
                ? new DateTimeOffset(d.AddDays(days)).ToUnixTimeMilliseconds() : null;
            bool Roaming(JToken u) => (bool?)u["roaming"] == true;
            var countries = c.Q("country")?.Split(',');
            IEnumerable<JToken> list = all.Where(u => (long)u["dateTime"] >= (Date("startDate", 0) ?? 0) && (long)u["dateTime"] < (Date("endDate", 1) ?? long.MaxValue)
                && (c.Q("roamingOnly") != "True" || Roaming(u) && (countries == null || countries.Contains((string)u["country"])))
                && (c.Q("homeOnly") != "True" || !Roaming(u)) && (c.Q("origin") == null || (string)u["origin"] == c.Q("origin"))
                && ((string)u["destination"] ?? "").Contains(c.Q("destination") ?? ""));
            IOrderedEnumerable<JToken> sorted = null;
            foreach (var key in (c.Q("sort") ?? "-datetime").Split(','))
            {
                var field = key.TrimStart('+', '-', ' ');
                Func<JToken, IComparable> by = u => field == "datetime" ? (IComparable)(long)u["dateTime"] : field == "amount" || field == "charge" ? Num(u, field) : (string)u[field] ?? "";
                var desc = key.StartsWith("-");
                sorted = sorted == null ? (desc ? list.OrderByDescending(by) : list.OrderBy(by)) : (desc ? sorted.ThenByDescending(by) : sorted.ThenBy(by));
            }
            int.TryParse(c.Q("offset"), out var offset);
            var page = (sorted ?? list).Skip(offset).Take(int.TryParse(c.Q("limit"), out var l) ? l : 12).ToList();
            if (offset == 0 && page.Count == 0) return Results.NoContent();
            string Amount(JToken u)
            {
                var a = Num(u, "amount");
                var type = (string)u["type"];
                return type == "CALLS" ? (int)a / 60 + "m " + ((int)a % 60).ToString("00") + "s" : type == "DATA" ? (a / 1048576).ToString("0.00", Inv) + " MB" : a.ToString("0", Inv);
            }
            return Json(new JObject
            {
                ["filterOptions"] = new JObject
                {
                    ["origins"] = new JArray(all.Select(u => (string)u["origin"]).Distinct()), ["roamingLocations"] = new JArray(all.Where(Roaming).Select(u => (string)u["country"]).Distinct()),
                    ["startDatePreset"] = from, ["endDatePreset"] = to, ["inactiveFilters"] = all.Any(Roaming) ? new JArray() : new JArray("Location")
                },
                ["usageRecords"] = new JArray(page.Select(u => new JObject
                {
                    ["usageDateTime"] = DateTimeOffset.FromUnixTimeMilliseconds((long)u["dateTime"]).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), ["description"] = u["description"],
                    ["formattedAmount"] = Amount(u), ["formattedCharge"] = Money(c.User, Num(u, "charge")), ["balanceType"] = u["type"],
                    ["origin"] = u["origin"], ["destination"] = u["destination"], ["fullCountry"] = u["fullCountry"]
                }))
            });
        }

        /// <summary>A one-page PDF of the bill: account, period, categories and total, written by hand.</summary>
        static byte[] BillPdf(JObject user, JToken bill)
        {
            string Day(JToken ms) => DateTimeOffset.FromUnixTimeMilliseconds((long)ms).UtcDateTime.ToString("d MMMM yyyy", Inv);
            var pd = user["personalDetails"];
            var lines = new[] { "Pelrevel bill " + bill["id"], "Account " + pd["id"] + " - " + Name(user), (string)pd["billingAddress"], "Bill date: " + Day(bill["billDate"]),
                "Period: " + Day(bill["prevBillDate"]) + " to " + Day(bill["billDate"]), "" }
                .Concat((bill["categories"] ?? new JArray()).Select(k => k["name"] + ": " + Money(user, Num(k, "transAmount")))).Append("Total due: " + Money(user, Num(bill, "billBalance")));
            var text = "BT /F1 12 Tf 50 790 Td 16 TL\n" + string.Concat(lines.Select(x => "(" + (x ?? "").Replace("€", "EUR ").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + Encoding.Latin1.GetByteCount(text) + " >>\nstream\n" + text + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = objects.Select((o, i) => { var at = Encoding.Latin1.GetByteCount(pdf.ToString()); pdf.Append(i + 1 + " 0 obj\n" + o + "\nendobj\n"); return at; }).ToList();
            var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        /// <summary>
        /// Fills in what the seed leaves implicit: lists, boost-ups named by tariff code, currency fields, each mobile service's
        /// network settings, each balance's usage start, and each usage record's service and origin.
        /// </summary>
        static void Prepare(JObject data)
        {
            JArray Boosts(JToken codes) => new JArray((codes ?? new JArray()).Select(b => data["boostUps"][(string)b].DeepClone()));
            foreach (var user in data["customers"].Children<JObject>())
            {
                foreach (var name in new[] { "services", "bills", "payments", "issues", "usage" }) user[name] ??= new JArray();
                user["packages"] ??= new JObject();
                foreach (var p in user["packages"].SelectTokens("$..products[*]"))
                {
                    p["charges"] ??= new JArray();
                    p["compGroupsForLinkedProducts"] ??= new JArray();
                }
                user["networkServices"] = new JObject();
                var pd = user["personalDetails"];
                foreach (var v in user["services"])
                {
                    v["balances"] ??= new JArray();
                    v["currencySymbol"] ??= pd["currencySymbol"];
                    v["currencySymbolBefore"] ??= pd["currencySymbolBefore"];
                    v["serviceBoostUps"] = Boosts(v["serviceBoostUps"]);
                    foreach (var b in Balances(v))
                    {
                        b["availableBoostUps"] = Boosts(b["availableBoostUps"]);
                        if ((string)b["unitSystemCd"] == "MONEY") b["currencySymbol"] ??= pd["currencySymbol"];
                        b["currencySymbolBefore"] ??= pd["currencySymbolBefore"];
                        b["usageFromDate"] ??= v["costingStartDate"];
                    }
                    if ((string)v["code"] == "GM") user["networkServices"][(string)v["accessNo"]] = data["networkServices"].DeepClone();
                }
                foreach (var u in user["usage"])
                {
                    var v = user["services"].First(x => Balances(x).Any(b => (string)b["uniqueId"] == (string)u["balanceUid"]));
                    u["serviceUid"] = v["id"];
                    u["origin"] = v["accessNo"];
                }
            }
        }

        static string BasicAuth(HttpRequest r)
        {
            string header = r.Headers.Authorization;
            return header != null && header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) : "";
        }

        static string Name(JToken user) => user["personalDetails"]["name2"] + " " + user["personalDetails"]["name1"];

        static string Money(JToken user, decimal v)
        {
            var pd = user["personalDetails"];
            return (string)pd["currencySymbolBefore"] == "Y" ? pd["currencySymbol"] + v.ToString("0.00", Inv) : v.ToString("0.00", Inv) + pd["currencySymbol"];
        }

        static JToken Bill(Call c) => c.List("bills").FirstOrDefault(b => (string)b["id"] == c.Arg("billId"));

        static IEnumerable<JObject> Balances(JToken service) => service["balances"].SelectMany(h => h["balances"] ?? new JArray()).Cast<JObject>();

        static JObject Credit(JToken service) => Balances(service).FirstOrDefault(b => (string)b["unitSystemCd"] == "MONEY" && (string)b["balGroupCd"] == "BALANCE" && (string)b["accountCd"] == "PREALLOC");

        /// <summary>Keeps a service's credit and loyalty totals equal to its balances.</summary>
        static void Totals(JToken service)
        {
            if (Credit(service) is JObject credit) service["creditBalanceTotal"] = Num(credit, "remainingValue");
            var loyalty = Balances(service).Where(b => (string)b["balGroupCd"] == "LOYALTY").ToList();
            if (loyalty.Count > 0) service["loyaltyBalanceTotal"] = (long)loyalty.Sum(b => Num(b, "remainingValue"));
        }

        /// <summary>Balance can go to another customer's or the same customer's prepaid service, not back to its source.</summary>
        static bool Transferable(JObject target, string sourceAccessNo) => target != null && (bool?)target["prepaid"] == true && (string)target["accessNo"] != sourceAccessNo;

        static JObject Service(JToken user, string accessNo) => user["services"].Children<JObject>().FirstOrDefault(v => (string)v["accessNo"] == accessNo);

        static JObject AnyService(State s, string accessNo) => s.Customers.Where(u => (bool?)u["locked"] != true).Select(u => Service(u, accessNo)).FirstOrDefault(v => v != null);

        static JObject Boost(State s, string code, string suffix) => s.Data["boostUps"].Children<JProperty>().Select(p => (JObject)p.Value)
            .FirstOrDefault(b => (string)b["tariffCode"] == code && (string)b["tariffSx"] == suffix);

        static decimal Num(JToken t, string name) => (decimal?)t[name] ?? 0;

        /// <summary>The app sends some flags as JSON booleans and some as "true"/"false" strings.</summary>
        static bool Flag(JToken t) => t != null && (t.Type == JTokenType.Boolean ? (bool)t : string.Equals((string)t, "true", StringComparison.OrdinalIgnoreCase));
    }
}
