/*
 * Checks the label file code in two ways. The first test saves text through the encode-and-Base64
 * path and checks that it opens to the same JSON. The other tests check that
 * ControlToJsonHelper.SetJsonToControl turns a page's JSON into the page model and one element
 * model per item, in order, with millimetre sizes converted to pixels and table cells linked to
 * their own table. The private builders assemble that JSON: Element wraps a location block around
 * a metaData object, TextInfo supplies a full text style, Page adds the page style and padding,
 * and Table lays out a one-column grid of cells.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RenviRo;
using RenviRo.Tools;
using TorveRex;
using Xunit;

namespace Tests
{
    public class LabelFileTests
    {
        [Fact]
        public void SavedLabelFileOpensToTheSameJson()
        {
            string json = "{\"data\":{\"content\":[{\"metaData\":{\"type\":\"text\",\"textInfo\":{\"textContent\":\"品名：苹果 Apple\"}}}]}}";
            string path = Path.GetTempFileName();
            StringAndBinaryHelper helper = new StringAndBinaryHelper();

            // SaveFile writes the Encoded text; OpenLbl reads bytes, then Base64, then Decode.
            helper.Base64ToFile(helper.Encoded(json), path);
            string opened = helper.Decode(Convert.ToBase64String(helper.File2Bytes(path)));

            Assert.Equal(json, opened);
        }

        /// <summary>
        /// Writes the type into the given metaData and sets it beside a location in millimetres;
        /// the parse test reads x, y and rotate back from here.
        /// </summary>
        private static JObject Element(string type, double x, double y, double width, double height, double rotate, JObject meta)
        {
            meta["type"] = type;
            return new JObject
            {
                ["location"] = new JObject { ["x"] = x, ["height"] = height, ["centerY"] = 0, ["alpha"] = 1, ["width"] = width, ["scale"] = 0, ["centerX"] = 0, ["rotate"] = rotate, ["y"] = y },
                ["metaData"] = meta,
                ["index"] = 0
            };
        }

        /// <summary>
        /// Every field is a string, and textContent is the only one the caller chooses.
        /// </summary>
        private static JObject TextInfo(string text)
        {
            return new JObject
            {
                ["textContent"] = text, ["fontSize"] = "22", ["fontId"] = "", ["fontName"] = "黑体", ["fontUrl"] = "", ["fontAli"] = "Left",
                ["isBold"] = "true", ["isItalic"] = "false", ["isUnderLine"] = "false", ["fontSpacing"] = "0", ["lineSpacing"] = "1",
                ["autoWrap"] = "true", ["textControl"] = "", ["deleteLine"] = "false"
            };
        }

        /// <summary>
        /// Width 50.8 and padding_right 2 are millimetres; the parse test expects them back through
        /// DPI.GetMmToPx.
        /// </summary>
        private static JObject Page(JArray content)
        {
            return new JObject
            {
                ["timestamp"] = "20261214120000", ["screenshot"] = "", ["screenshotUrl"] = "",
                ["textInfo"] = TextInfo(""),
                ["bgImage"] = new JObject { ["imageCoding"] = "", ["imgUrl"] = "" },
                ["pageStyle"] = new JObject
                {
                    ["height"] = 12, ["width"] = 50.8, ["padding_top"] = 1, ["padding_bottom"] = 1, ["padding_left"] = 2, ["padding_right"] = 2,
                    ["printDirection"] = "0", ["lableDirection"] = "horizontal", ["supportHeatSensitive"] = "false", ["paperType"] = "0"
                },
                ["content"] = content
            };
        }

        /// <summary>
        /// One column and one row per text, so row i gets cellTexts[i]: Table(6, "名称", "苹果") gives
        /// rowCount 2 and cells in rows 0 and 1, each 30 wide and 5 high.
        /// </summary>
        private static JObject Table(double x, params string[] cellTexts)
        {
            JArray cells = new JArray();
            for (int row = 0; row < cellTexts.Length; row++)
                cells.Add(new JObject { ["row"] = row, ["col"] = 0, ["height"] = 5, ["width"] = 30, ["rowSpan"] = 1, ["colSpan"] = 1, ["textInfo"] = TextInfo(cellTexts[row]) });
            return Element("table", x, 6, 30, 10, 0, new JObject
            {
                ["rowCount"] = cellTexts.Length, ["colCount"] = 1,
                ["style"] = new JObject { ["wireStyle"] = "1", ["wireThickness"] = "1", ["formFrameStyle"] = "1", ["formFrameThickness"] = "1" },
                ["table"] = cells
            });
        }

        [Fact]
        public void LabelJsonReadsIntoTheModelsTheOpenCodePlaces()
        {
            // One element of each type the reader handles, so a type that is dropped or read into
            // the wrong place shows in the type list below.
            JObject page = Page(new JArray
                {
                    // textInfo as ControlToJsonHelper.GetControlToJson writes a text (styles quoted, numbers and flags bare)
                    Element("text", 25.4, 2, 20, 5, 90, new JObject { ["textInfo"] = JObject.Parse("{\"textContent\": \"品名：\\\"苹果\\\"\",\"fontSize\" : \"22\",\"fontId\":\"\",\"fontName\": \"黑体\",\"fontUrl\": \"\",\"fontAli\": \"Left\",\"isBold\": \"true\",\"isItalic\": \"false\",\"isUnderLine\": \"true\",\"fontSpacing\":0,\"lineSpacing\":1,\"autoWrap\":true,\"deleteLine\":false,\"textControl\":\"\",\"isWhiteOnBlack\": \"true\"}") }),
                    Element("barCode", 1, 1, 30, 8, 0, new JObject { ["qrcodeInfo"] = "6901234567892", ["qrCodeType"] = "EAN-13", ["isShowCharacter"] = "True", ["qrCodeTextAlign"] = "1", ["barSize"] = "0", ["starOrEndCode"] = "" }),
                    Element("QRCode", 2, 2, 8, 8, 0, new JObject { ["qrcodeInfo"] = "https://example.com/1", ["qrCodeType"] = "Data Matrix", ["checkType"] = "1" }),
                    Element("photo", 3, 3, 6, 6, 0, new JObject { ["originImg"] = "data:image/png;base64,iVBORw0KGgo=", ["imgCoding"] = "" }),
                    Element("line", 4, 4, 20, 1, 0, new JObject { ["lineStyle"] = "1", ["dotLineInterval"] = "2" }),
                    Element("shape", 5, 5, 10, 6, 0, new JObject { ["shapeType"] = "2", ["isFill"] = "True", ["lineWidth"] = "0.5" }),
                    Table(6, "名称", "苹果")
                });

            // The reader takes the whole file text, so the page sits under a data key, as in the
            // saved label above.
            ControlToJsonModel model = ControlToJsonHelper.SetJsonToControl(new JObject { ["data"] = page }.ToString());

            DPI dpi = new DPI();
            Assert.Equal("horizontal", model.jsonPageModel.LableDirection);
            // The expected values go through the same DPI conversion, so the test holds whatever
            // rate DPI uses.
            Assert.Equal(dpi.GetMmToPx(50.8), model.jsonPageModel.Width, 6);
            Assert.Equal(dpi.GetMmToPx(2), model.jsonPageModel.Padding_right, 6);
            Assert.Equal(new[] { "text", "barCode", "QRCode", "photo", "line", "shape", "table" }, model.jdmList.Select(m => m.Type));
            JsonDemoModel text = model.jdmList[0];
            // The quotes were escaped in the JSON and must come back as plain quotes.
            Assert.Equal("品名：\"苹果\"", text.TextContent);
            // IsWhiteOnBlack is set only in this element's textInfo, which also mixes quoted and
            // bare values for the reader to take.
            Assert.Equal(new[] { "true", "false", "true", "true" }, new[] { text.IsBold, text.IsItalic, text.IsUnderLine, text.IsWhiteOnBlack });
            Assert.Equal(dpi.GetMmToPx(25.4), text.Left, 6);
            Assert.Equal(dpi.GetMmToPx(2), text.Top, 6);
            Assert.Equal(90, text.Rotate);
            Assert.Equal("6901234567892", model.jdmList[1].QrcodeInfo);
            // The EAN-13 barcode and the Data Matrix code both carry named qrCodeType values in
            // the JSON, and each is expected as the code "1" after reading.
            Assert.Equal("1", model.jdmList[1].QCodeType);
            Assert.Equal("1", model.jdmList[2].QCodeType);
            Assert.Equal("data:image/png;base64,iVBORw0KGgo=", model.jdmList[3].OriginImg);
            Assert.Equal(new[] { "1", "2" }, new[] { model.jdmList[4].LineStyle, model.jdmList[4].DotLineInterval });
            Assert.Equal(new[] { "2", "True", "0.5" }, new[] { model.jdmList[5].ShapeType, model.jdmList[5].IsFull, model.jdmList[5].LineWidth });
            JsonDemoModel table = model.jdmList[6];
            Assert.Equal(new[] { 2, 1 }, new[] { table.RowCount, table.ColCount });
            // Cells are kept in a list apart from the elements and are matched to their table by
            // TableId.
            Assert.Equal(new[] { "名称", "苹果" }, model.jtList.Where(c => c.TableId == table.TableId).Select(c => c.TextContent));
        }

        [Fact]
        public void EveryTableOfALabelKeepsItsOwnCells()
        {
            // Two tables on one page, the first with two cells and the second with one; each
            // TableId must pick out only its own cells.
            ControlToJsonModel model = ControlToJsonHelper.SetJsonToControl(new JObject { ["data"] = Page(new JArray { Table(1, "名称", "苹果"), Table(40, "产地") }) }.ToString());

            Assert.Equal(new[] { "名称", "苹果" }, model.jtList.Where(c => c.TableId == model.jdmList[0].TableId).Select(c => c.TextContent));
            Assert.Equal(new[] { "产地" }, model.jtList.Where(c => c.TableId == model.jdmList[1].TableId).Select(c => c.TextContent));
        }
    }
}
