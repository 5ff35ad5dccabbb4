/*
 * Fetches catalogue data from a back-end service (products, label template groups and their
 * templates, icon groups and icons, app and firmware update records, guide videos, search results)
 * and posts device details and images to it, turning each JSON reply into the program's model
 * objects. Each request method builds its address from netUrl and sends one request. It then reads
 * "status" with JsonHelper.GetFirstJsonValue and passes it to
 * HttpPostRequestHelper.GetCheckRequest, and reads "data" only when that check passes. The methods
 * share no state beyond netUrl, so they can be called in any order. Parsing sits in a try whose
 * catch logs through ExceptionClass and then returns the items built so far, an empty result or
 * null, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace RenviRo.Tools 
{
    /// <summary>
    /// An instance holds only the base address read when it is constructed, so calls on one
    /// instance do not affect each other and need no set-up call first.
    /// </summary>
    public class ObmetiaBackstageSelectHelper
    {
        /// <summary>
        /// Base address for every request in this class, from the ServiceUrl setting.
        /// </summary>
        String netUrl= Properties.Settings.Default.ServiceUrl;
        /// <summary>
        /// Each element of the "data" array becomes one ProductModel, with only the listed
        /// properties copied. The result is an empty list when the status check fails or data is
        /// empty text. When parsing fails it holds the products added before the element that
        /// failed.
        /// </summary>
        public List<TorveRex.ProductModel> GetProductList()
        {
            // The request runs before the try, so an exception thrown by ExecuteGet reaches the
            // caller instead of being logged here.
            String htmlStr = HttpPostRequestHelper.ExecuteGet(string.Format("{0}//product/v1/queryProductList",netUrl));
            List<TorveRex.ProductModel> templeModelList = new List<TorveRex.ProductModel>();
            try
            {
                // The cast needs the reply body to be a JSON object. A JSON array or other root
                // makes it throw, which the catch logs, and the method then returns the empty
                // list.
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(htmlStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                // Only the boolean result decides whether data is read. Message is an out
                // parameter that the helper must fill, and this method reads nothing from it.
                bool checkStatus=HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if(checkStatus == true)
                {
                    // The value of data is taken as text and parsed again below as an array. Empty
                    // text means no products and skips the parse, giving an empty list without an
                    // error.
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        // Each element is cast to JObject, so an element that is not an object,
                        // such as a bare number, throws and stops the loop. Products already added
                        // stay in the list that is returned.
                        foreach (JObject joBook in jaBook)
                        {
                            TorveRex.ProductModel model = new TorveRex.ProductModel();
                            // Properties are matched by exact, case-sensitive name. Any property
                            // not listed is ignored, and a model field whose property is absent
                            // keeps the value the model had when it was constructed.
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "productIconUrl":
                                        // Trim removes double-quote characters from both ends of
                                        // the value text only. Text without quotes at its ends
                                        // passes through unchanged. The same trimming is applied
                                        // to every copied property in this class.
                                        model.productIconUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "supportPc":
                                        // The text "true" in any casing (a JSON true reads as
                                        // "True") sets the flag. Any other value, or a missing
                                        // property, leaves it false.
                                        model.supportPc = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "supportMobile":
                                        model.supportMobile = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "productId":
                                        model.productId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "productName":
                                        model.productName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "productNum":
                                        model.productNum = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "productStatus":
                                        model.productStatus = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "createDatetime":
                                        model.createDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "updateDatetime":
                                        model.updateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "supportHeatSensitive":
                                        model.supportHeatSensitive = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                }
                            }
                            // The model is added only after all its properties are read. An
                            // exception inside the property loop therefore leaves this product out
                            // while keeping earlier ones.
                            templeModelList.Add(model);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // The catch stops bad reply data from propagating. It logs the exception text with
                // a prefix and falls through to return whatever the list holds.
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                //这里报异常表示解析后台数据错误
            }
            return templeModelList;
        }

	    /// <summary>
        /// 获取web标签
        /// </summary>
        /// <returns></returns>
        public List<TorveRex.LableTemplateModel> GetWebLable(String productNum)
        {
            // productNum is sent as the sn query value and is placed into the address exactly as
            // given by string.Format.
            String htmlStr = HttpPostRequestHelper.ExecuteGet(string.Format("{0}//material/v1/queryAllTemplateSubGroup?sn={1}", netUrl, productNum));
            List<TorveRex.LableTemplateModel> labelModelList = new List<TorveRex.LableTemplateModel>();
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(htmlStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        foreach (JObject joBook in jaBook)
                        {
                            TorveRex.LableTemplateModel lableModel = new TorveRex.LableTemplateModel();
                            // Every group from this request is tagged "web" before its properties
                            // are read, so the tag is present even for an element that has no
                            // properties at all.
                            lableModel.LableSpec = "web";
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "templateGroupId":
                                        // templateGroupId fills LableId, templateGroupName fills
                                        // LableName and parentId fills ParentId. Other properties
                                        // of the element are skipped.
                                        lableModel.LableId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "templateGroupName":
                                        lableModel.LableName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "parentId":
                                        lableModel.ParentId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                }
                            }
                            labelModelList.Add(lableModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                //这里报异常表示解析后台数据错误
            }
            // The filter runs after the try, so a list left partly filled by a parse failure is
            // filtered as well. Level is not assigned in this method, so the test keeps the models
            // whose Level still has the value the model starts with. FindAll builds a new list and
            // leaves labelModelList as it was.
            List<TorveRex.LableTemplateModel> result = labelModelList.FindAll(
                delegate(TorveRex.LableTemplateModel o) { return o.Level == 0; });
            return result;
        }

        /// <summary>
        /// 全模板获取
        /// </summary>
        /// <returns></returns>
        public List<TorveRex.LableTemplateModel> GetAllTemplateSubGroup()
        {
            // Unlike GetWebLable, this request carries no "sn" filter, so it asks for every group
            // on the service.
            String htmlStr = HttpPostRequestHelper.ExecuteGet(netUrl + "//material/v1/queryAllTemplateSubGroup");
            // From here on the parsing matches GetWebLable step for step: the same three fields
            // are copied, the same "web" tag is set and the same Level test is applied to the
            // result.
            List<TorveRex.LableTemplateModel> labelModelList = new List<TorveRex.LableTemplateModel>();
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(htmlStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        foreach (JObject joBook in jaBook)
                        {
                            TorveRex.LableTemplateModel lableModel = new TorveRex.LableTemplateModel();
                            lableModel.LableSpec = "web";
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "templateGroupId":
                                        lableModel.LableId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "templateGroupName":
                                        lableModel.LableName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "parentId":
                                        lableModel.ParentId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                }
                            }
                            labelModelList.Add(lableModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                //这里报异常表示解析后台数据错误
            }
            // For this request, which carries no product filter, the Level test is the only
            // narrowing applied before the list is returned.
            List<TorveRex.LableTemplateModel> result = labelModelList.FindAll(
                delegate(TorveRex.LableTemplateModel o) { return o.Level == 0; });
            return result;
        }


        /// <summary>
        /// 获取标签详情列表数据
        /// </summary>
        /// <param name="materialGroupId"></param>
        /// <returns></returns>
        public List<TorveRex.WebLableTemplateModel> GetWebLableDetail(String materialGroupId,String productNum)
        {
            // Both the group id and the product number go into the query string exactly as given.
            String htmlStr = HttpPostRequestHelper.ExecuteGet(string.Format("{0}//material/v1/queryTemplateByGroupId?materialGroupId={1}&sn={2}", netUrl, materialGroupId,productNum));
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(htmlStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                // The return value separates three outcomes. A list, possibly empty, means the
                // status check passed. Null means the check failed, or an exception was logged.
                // Callers therefore have to test for null before using the result.
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    // The list is created only after the status passes, so an empty list returned
                    // from here means the service answered successfully but sent no templates.
                    List<TorveRex.WebLableTemplateModel> labelDetailModelList = new List<TorveRex.WebLableTemplateModel>();
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        foreach (JObject joBook in jaBook)
                        {
                            TorveRex.WebLableTemplateModel lableDetailModel = new TorveRex.WebLableTemplateModel();
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "templateId":
                                        // Template fields are stored under Material names.
                                        // templateId goes to MaterialId, templateUrl to
                                        // MaterialUrl and thumbUrl to MaterialThumbUrl.
                                        // GetSelectTextModel uses the same mapping.
                                        lableDetailModel.MaterialId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "templateName":
                                        lableDetailModel.MaterialName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "materialStatus":
                                        lableDetailModel.MaterialStatus = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "thumbUrl":
                                        lableDetailModel.MaterialThumbUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "templateUrl":
                                        lableDetailModel.MaterialUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                }
                            }
                            // Unlike GetProductList, a failure part-way through drops the
                            // templates read so far, because the catch returns null instead of the
                            // list.
                            labelDetailModelList.Add(lableDetailModel);
                        }
                    }
                    return labelDetailModelList;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                //这里报异常表示解析后台数据错误
                return null;
            }
        }


        /// <summary>
        /// 获取图标分类列表
        /// </summary>
        /// <returns></returns>
        public List<TorveRex.IconClassModel> GetIconClass(String productNum)
        {
            // The groups for the product arrive nested one level deep, and this method flattens
            // them into a single list in which Level marks the depth. Only one level is read: a
            // facialGroupList inside a child group is ignored.
            String htmlStr = HttpPostRequestHelper.ExecuteGet(string.Format("{0}//material/v1/queryAllFacialGroup?sn={1}", netUrl, productNum));
            // Each group's children come before the group itself in this list. They are added
            // while the parent's properties are being read, and the parent is added after its loop
            // ends. For a group A with children A1 and A2, the list is A1, A2, A.
            List<TorveRex.IconClassModel> iconClassList = new List<TorveRex.IconClassModel>();
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(htmlStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        foreach (JObject joBook in jaBook)
                        {
                            String subListStr = "";
                            TorveRex.IconClassModel iconClassModel = new TorveRex.IconClassModel();
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "facialGroupId":
                                        iconClassModel.MaterialGroupId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "facialGroupName":
                                        iconClassModel.MaterialGroupName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "parentId":
                                        iconClassModel.ParentId = jp.Value.ToString().Trim(new char[] { '"' });
                                        // Level 0 is set only when a parentId property is present.
                                        // A top-level group sent without parentId keeps whatever
                                        // Level the model starts with.
                                        iconClassModel.Level = 0;
                                        break;
                                    case "facialGroupList":
                                        //获取子集
                                        subListStr = jp.Value.ToString().Trim(new char[] { '"' });
                                        // Text that is not a JSON array makes Parse throw. That
                                        // ends the whole method, leaving only the groups and
                                        // children added before it.
                                        JArray jarSubsBook = JArray.Parse(subListStr);
                                        foreach (JObject subarSubsBook in jarSubsBook)
                                        {
                                            TorveRex.IconClassModel iconClassModelSub = new TorveRex.IconClassModel();
                                            foreach (JProperty jpSubp in subarSubsBook.Properties())
                                            {
                                                switch (jpSubp.Name)
                                                {
                                                    case "facialGroupId":
                                                        iconClassModelSub.MaterialGroupId = jpSubp.Value.ToString().Trim(new char[] { '"' });
                                                        break;
                                                    case "facialGroupName":
                                                        iconClassModelSub.MaterialGroupName = jpSubp.Value.ToString().Trim(new char[] { '"' });
                                                        break;
                                                    case "parentId":
                                                        iconClassModelSub.ParentId = jpSubp.Value.ToString().Trim(new char[] { '"' });
                                                        // Level 1 marks a child. As with the parent, it is
                                                        // set only if the child carries parentId, so any
                                                        // later filtering on Level depends on the service
                                                        // sending that property.
                                                        iconClassModelSub.Level = 1;
                                                        break;
                                                }
                                            }
                                            // Children are stored flat with no reference to their
                                            // parent object. ParentId is the only value that links
                                            // them back to their group.
                                            iconClassList.Add(iconClassModelSub);
                                        }
                                        break;
                                }
                            }
                            // The parent is appended here, after any of its children that were
                            // added during its property loop.
                            iconClassList.Add(iconClassModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                //这里报异常表示解析后台数据错误
            }
            // On a failed status or empty data the list is empty. After an exception it holds
            // every group and child added before the failure.
            return iconClassList;
        }

        /// <summary>
        /// 获取图标列表
        /// </summary>
        /// <param name="MaterialGroupId"></param>
        /// <returns></returns>
        public List<TorveRex.IconClassModel> GetIcon(String MaterialGroupId,String productNum)
        {
            // The group id and product number are inserted into the query exactly as given.
            String htmlStr = HttpPostRequestHelper.ExecuteGet(string.Format("{0}//material/v1/queryFacialByGroupId?materialGroupId={1}&sn={2}", netUrl,MaterialGroupId,productNum));
            // The result cases differ from the other list methods here. Empty data returns null,
            // while a failed status or an exception returns this list, either empty or partly
            // filled.
            List<TorveRex.IconClassModel> iconList = new List<TorveRex.IconClassModel>();
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(htmlStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    // IsNullOrEmpty treats a null value and empty text the same way, and both lead
                    // to a null result.
                    if (string.IsNullOrEmpty(listStr))
                    {
                        return null;
                    }
                    JArray jaBook = JArray.Parse(listStr);
                    foreach (JObject joBook in jaBook)
                    {
                        TorveRex.IconClassModel iconClassModel = new TorveRex.IconClassModel();
                        foreach (JProperty jp in joBook.Properties())
                        {
                            switch (jp.Name)
                            {
                                case "facialId":
                                    // Icons reuse IconClassModel but fill its lower-case
                                    // materialId, materialName and materialUrl fields, not the
                                    // group id, name and parent fields that GetIconClass fills.
                                    iconClassModel.materialId = jp.Value.ToString().Trim(new char[] { '"' });
                                    break;
                                case "facialName":
                                    iconClassModel.materialName = jp.Value.ToString().Trim(new char[] { '"' });
                                    break;
                                case "facialUrl":
                                    iconClassModel.materialUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                    break;
                            }
                        }
                        iconList.Add(iconClassModel);
                    }
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
            }
            return iconList;
        }

        #region 设备信息

        /// <summary>
        /// 上传设备信息
        /// </summary>
        /// <returns></returns>
        public bool UploadDeviceInfo(String connectingType)
        {
            // Posts the PC's and the printer's identity to the connecting endpoint. It returns
            // true only when the reply passes the status check. An empty reply, a failed check or
            // any exception gives false.
            String tempUrl = netUrl + "//endPoint/v1/connecting";
            //创建Post请求   
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(tempUrl);
            // Timeout is in milliseconds, so 50000 allows 50 seconds for GetRequestStream and
            // GetResponse each.
            request.Timeout = 50000;
            // With KeepAlive off, the request asks for the connection to be closed after the
            // response instead of being kept for reuse.
            request.KeepAlive = false;
            // The ua header carries the MAC address taken from the shared ComputerInfomationHelper
            // instance.
            request.Headers.Add("ua", ComputerInfomationHelper.Instance().MacAddress);
            request.Headers.Add("device", "PC");
            request.Headers.Add("systemType", "Windows");
            request.Headers.Add("versionCode", "v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            request.Headers.Add("versionName", "labelMaster");

            MsMultiPartFormData multiPartFormData = new MsMultiPartFormData();

            // mac and sn are read from the global printer model at the moment of the call, so they
            // reflect whatever printer details it holds then.
            multiPartFormData.AddFormField("mac", Global.printerInfoModel.printerMac);
            multiPartFormData.AddFormField("sn", Global.printerInfoModel.checkPrinterSN);
            // firmwareVersion is a fixed text and does not come from any parameter or model.
            multiPartFormData.AddFormField("firmwareVersion", "v1.0.0.1");
            multiPartFormData.AddFormField("isConnecting", connectingType); //是否联网 1、是 0、否
            multiPartFormData.AddFormField("latitude", "");  //纬度
            multiPartFormData.AddFormField("longitude", "");//经度
                  
            // PrepareFormData runs after every field has been added. It also runs before Boundary
            // is read into the Content-Type header and before GetFormData supplies the body.
            multiPartFormData.PrepareFormData();
            // The Content-Type header names the same boundary that separates the parts of the
            // body, which lets the server split the form into its fields.
            request.ContentType = "multipart/form-data; boundary=" + multiPartFormData.Boundary;

            // Method, headers and content type must all be set before GetRequestStream.
            // HttpWebRequest rejects such changes once the stream is open, and it refuses a body
            // on a GET request.
            request.Method = "POST";
            try
            {

                ////写入请求流
                Stream requestStream = request.GetRequestStream();
                // The form bytes are copied into the request stream one at a time. The stream is
                // closed before GetResponse so that the request body is complete when it is sent.
                foreach (byte b in multiPartFormData.GetFormData())
                    requestStream.WriteByte(b);

                requestStream.Close();

                // GetResponse throws a WebException for an HTTP error status. That exception lands
                // in the catch below, so the method returns false.
                HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();
                Stream responseStream = httpWebResponse.GetResponseStream();

                StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
                String strHtml = streamReader.ReadToEnd();

                // An empty body counts as failure and is never parsed.
                if (!string.IsNullOrEmpty(strHtml))//如果返回值不为空
                {

                    JObject joRoot = (JObject)JsonConvert.DeserializeObject(strHtml);
                    String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                    String Message = "";
                    bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                    if (checkStatus == true)
                    {
                        Console.WriteLine("上传设备信息成功");
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("上传设备信息失败");
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                return false;
            }
        }

        /// <summary>
        /// 上传图片的接口
        /// </summary>
        /// <returns></returns>
        public String UploadImage(byte[] bt,String imageName)
        {
            // Posts the image bytes as a multipart file part named "file", using imageName as the
            // part's file name. It returns the "data" text of a successful reply. Any failure
            // returns the empty string that getUrl starts with.
            string url = netUrl + "//material/v1/uploadImg";
            string getUrl = "";
            GC.Collect();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 50000;
            request.KeepAlive = false;
             MsMultiPartFormData multiPartFormData = new MsMultiPartFormData();
             multiPartFormData.AddStreamFile("file", imageName, bt);
            multiPartFormData.PrepareFormData();
            request.ContentType = "multipart/form-data; boundary=" + multiPartFormData.Boundary;
            request.Method = "POST";
             try
             {
                // Opening and writing the request stream are inside the try, so a connection or
                // write failure is logged and returns an empty string.
                Stream requestStream = request.GetRequestStream();
                foreach (byte b in multiPartFormData.GetFormData())
                    requestStream.WriteByte(b);

                requestStream.Close();

                // An HTTP error status makes GetResponse throw a WebException, so that case also
                // ends in the catch and returns the empty string.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(responseStream, Encoding.UTF8);
                string retString = myStreamReader.ReadToEnd();
                // The reply text is read in full before the reader and the response stream are
                // released. Only then is it parsed as a JSON object.
                myStreamReader.Dispose();
                myStreamReader.Close();
                responseStream.Dispose();
                responseStream.Close();

                JObject joRoot = new JObject();
                // The new JObject is replaced straight away by the parsed reply. A reply that is
                // not a JSON object makes the cast throw.
                joRoot = (JObject)JsonConvert.DeserializeObject(retString);
                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    // getUrl stays empty when the status check fails. The result alone therefore
                    // cannot tell a rejected upload from a failed connection.
                    getUrl = JsonHelper.GetFirstJsonValue(joRoot, "data");
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                Console.WriteLine("上传失败！");
            }
            return getUrl;
        }

        /// <summary>
        /// 获取APP信息的接口
        /// </summary>
        /// <returns></returns>
        public TorveRex.AppInfoModel GetAppInfo()
        {
            ComputerInfomationHelper computerInfomationHelper = new ComputerInfomationHelper();
            string mac = computerInfomationHelper.MacAddress;//获取设备mac地址
            string versionStr = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            
            // This request goes through ExecuteGetAppInfo instead of ExecuteGet. Like the other
            // requests it runs before the try, so its exceptions reach the caller.
            String contentStr = HttpPostRequestHelper.ExecuteGetAppInfo(string.Format("{0}//user/v1/appInfo", netUrl));
            // appInfoModel stays null unless the status check passes and data is non-empty, so
            // null tells the caller that no usable record was read.
            TorveRex.AppInfoModel appInfoModel = null;
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(contentStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        // data holds one object, so it is wrapped in brackets to reuse the array
                        // loop. {"appId":"x"} becomes [{"appId":"x"}], which has one element and
                        // yields one model. If data were already an array, the wrap would nest it,
                        // the JObject cast would throw and the method would return null.
                        String temStr = "[" + listStr + "]";
                        JArray jaBook = JArray.Parse(temStr);
                        foreach (JObject joBook in jaBook)
                        {
                            // A new model is created for each element, so if there were several
                            // elements only the last one would be returned.
                            appInfoModel = new TorveRex.AppInfoModel();
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "appVersionId":
                                        appInfoModel.AppVersionId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "newVersion":
                                        appInfoModel.NewVersion = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "createDatetime":
                                        appInfoModel.CreateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "appId":
                                        appInfoModel.AppId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "appName":
                                        appInfoModel.AppName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "platform":
                                        appInfoModel.Platform = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "updateDatetime":
                                        appInfoModel.UpdateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    // appVersionStatus is matched but nothing from it is stored on
                                    // the model.
                                    case "appVersionStatus":
                                        break;
                                    case "firmwareVersion":
                                        appInfoModel.FirmwareVersion = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "isUpdate":
                                        // Only the text "true", in any casing, sets IsUpdate or
                                        // IsForce. Any other value leaves them false.
                                        appInfoModel.IsUpdate = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "updateLog":
                                        appInfoModel.UpdateLog = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "isForce":
                                        appInfoModel.IsForce = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "newMd5":
                                        appInfoModel.NewMd5 = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    // A "null" text or a JSON null (empty text) becomes 0. Any
                                    // other non-numeric text makes Convert.ToInt32 throw. Because
                                    // the model already exists, the caller then gets it partly
                                    // filled: the properties before targetSize are set and the ones
                                    // after it are not.
                                    case "targetSize":
                                        //由后台数据空的时候没有返回值，判断下,如果为空的话，那么将参数设为0
                                        appInfoModel.TargetSize = jp.Value.ToString() != "null" && jp.Value.ToString() != "" ? Convert.ToInt32(jp.Value.ToString().Trim(new char[] { '"' })) : 0;
                                        break;
                                    case "url":
                                        appInfoModel.Url = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
            }

            // After an exception the result is null if the failure came before the model was
            // created. If it came after, the result is the partly filled model.
            return appInfoModel;
        }



        /// <summary>
        /// 获取设备信息的接口
        /// </summary>
        /// <returns></returns>
        public TorveRex.FirmwareVersionModel GetFirmwareInfo(String sn,String firmwareVersion)
        {
            // sn and firmwareVersion are placed into the query exactly as given. The reply is
            // parsed with the same bracket-wrapping as GetAppInfo.
            String contentStr = HttpPostRequestHelper.ExecuteGetAppInfo(string.Format("{0}//product/v1/firmwareInfo?sn={1}&firmwareVersion={2}", netUrl,sn,firmwareVersion));
            TorveRex.FirmwareVersionModel firmwareVersionModel = null;
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(contentStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        // Wrapping a single data object gives a one-element array, so the loop
                        // below runs once and creates one model.
                        String temStr = "[" + listStr + "]";
                        JArray jaBook = JArray.Parse(temStr);
                        foreach (JObject joBook in jaBook)
                        {
                            firmwareVersionModel = new TorveRex.FirmwareVersionModel();
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "firmwareVersionId":
                                        firmwareVersionModel.FirmwareVersionId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "newVersion":
                                        firmwareVersionModel.NewVersion = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "createDatetime":
                                        firmwareVersionModel.CreateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "productId":
                                        firmwareVersionModel.ProductId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "updateDatetime":
                                        firmwareVersionModel.UpdateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "status":
                                        // Status, IsUpdate and IsForce are compared without regard
                                        // to case, so "True" and "true" both count.
                                        firmwareVersionModel.Status = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "isUpdate":
                                        firmwareVersionModel.IsUpdate = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "updateLog":
                                        firmwareVersionModel.UpdateLog = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "isForce":
                                        firmwareVersionModel.IsForce = jp.Value.ToString().Trim(new char[] { '"' }).ToLower() == "true" ? true : false;
                                        break;
                                    case "md5":
                                        firmwareVersionModel.Md5 = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    // Here the quotes are trimmed before the "null" check, so a
                                    // quoted "null" also gives 0, as does a JSON null (empty text).
                                    // Other non-numeric text throws and returns the partly filled
                                    // model.
                                    case "targetSize":
                                        //由后台数据空的时候没有返回值，判断下,如果为空的话，那么将参数设为0
                                        firmwareVersionModel.TargetSize = jp.Value.ToString().Trim(new char[] { '"' }) == "null" || jp.Value.ToString() == "" ? 0 : Convert.ToInt32(jp.Value.ToString().Trim(new char[] { '"' }));
                                        break;
                                    case "url":
                                        firmwareVersionModel.Url = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "productName":
                                        firmwareVersionModel.ProductName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
            }

            // Null means a failed status, empty data, or an exception raised before the model was
            // created.
            return firmwareVersionModel;
        }

        #endregion


        #region 设备启用指引视频
        /// <summary>
        /// 获取设备启用指引视频
        /// </summary>
        /// <returns></returns>
        public List<TorveRex.VideoInfoModel> GetVideoInfo(String productNum)
        {
            // The product number is sent as productNum here, not as sn as in the other queries in
            // this class.
            String contentStr = HttpPostRequestHelper.ExecuteGet(string.Format("{0}/product/v1/queryProductGuideVideo?productNum={1}", netUrl, productNum));
            // Each data element is one video tag with its videos nested inside. The list is empty
            // on a failed status or empty data, and on an exception it holds the tags added before
            // it.
            List<TorveRex.VideoInfoModel> videoInfoModel = new List<TorveRex.VideoInfoModel>();
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(contentStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        foreach (JObject joBook in jaBook)
                        {
                            TorveRex.VideoInfoModel model = new TorveRex.VideoInfoModel();
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "videoTagId":
                                        model.videoTagId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "videoTagName":
                                        model.videoTagName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "videoTagType":
                                        model.videoTagType = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "videoTagSort":
                                        // Sort and status values go through Convert.ToInt32, so
                                        // text "3" becomes 3. A JSON null, which reads as empty
                                        // text, or any non-numeric text throws. That drops this
                                        // tag and every tag after it.
                                        model.videoTagSort = Convert.ToInt32(jp.Value.ToString().Trim(new char[] { '"' }));
                                        break;
                                    case "videoTagStatus":
                                        model.videoTagStatus = Convert.ToInt32(jp.Value.ToString().Trim(new char[] { '"' }));
                                        break;
                                    case "createDatetime":
                                        model.createDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "updateDatetime":
                                        model.updateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "videos":
                                        if(jp.Value.ToString().Trim(new char[] { '"' }) != null)
                                        {
                                            // The nested array's JSON text is handed to
                                            // GetVideoInfoChilds. That method has no try of its
                                            // own, so a bad child element also ends up in this
                                            // method's catch.
                                            model.videos = GetVideoInfoChilds(jp.Value.ToString().Trim(new char[] { '"' }));
                                        }
                                        break;
                                }
                            }
                            videoInfoModel.Add(model);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
            }

            return videoInfoModel;
        }

        /// <summary>
        /// Parses JSON array text into videos, filling the video fields of the same model type that
        /// holds tags. Empty text returns an empty list. Text that is not an array, an element that
        /// is not an object, or a non-numeric videoSort or videoStatus throws to the caller.
        /// </summary>
        public List<TorveRex.VideoInfoModel> GetVideoInfoChilds(String json)
        {
            List<TorveRex.VideoInfoModel> objChild = new List<TorveRex.VideoInfoModel>();
            if (json != "")
            {
                JArray jaBook = JArray.Parse(json);
                foreach (JObject joBook in jaBook)
                {
                    TorveRex.VideoInfoModel modelChild = new TorveRex.VideoInfoModel();
                    foreach (JProperty jp in joBook.Properties())
                    {
                        switch (jp.Name)
                        {
                            case "videoId":
                                modelChild.videoId = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "videoName":
                                modelChild.videoName = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "videoType":
                                modelChild.videoType = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "videoDesc":
                                modelChild.videoDesc = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "videoUrl":
                                modelChild.videoUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "videoSort":
                                // A videoSort of "2" becomes 2. Empty text from a JSON null makes
                                // Convert.ToInt32 throw.
                                modelChild.videoSort = Convert.ToInt32(jp.Value.ToString().Trim(new char[] { '"' }));
                                break;
                            case "videoStatus":
                                modelChild.videoStatus = Convert.ToInt32(jp.Value.ToString().Trim(new char[] { '"' }));
                                break;
                            case "createDatetime":
                                modelChild.createDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "updateDatetime":
                                modelChild.updateDatetime = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                            case "videoPic":
                                modelChild.videoPic = jp.Value.ToString().Trim(new char[] { '"' });
                                break;
                        }
                    }
                    objChild.Add(modelChild);
                }
            }
            return objChild;
        }

        #endregion

        #region 查询设计和全部数据

        /// <summary>
        /// 查询设计和全部数据
        /// </summary>
        /// <returns></returns>
        public List<TorveRex.WebLableTemplateModel> GetSelectTextModel(String keyword,String productNum)
        {
            // Searches templates by keyword for one product with a POST request. The reply is
            // handled exactly like GetWebLableDetail, so a failed status or an exception gives
            // null.
            String url = netUrl + "//material/v1/pcSearch";

            // The identity values that UploadDeviceInfo sends as headers are passed here in the
            // values given to HttpPostRequest.
            Dictionary<String, String> values = new Dictionary<string, string>();
            values.Add("ua", ComputerInfomationHelper.Instance().MacAddress);
            values.Add("device", "PC");
            values.Add("versionCode", "v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            values.Add("versionName", "RenviRo");
            values.Add("keyword", keyword);
            values.Add("sn", productNum);
            values.Add("valueIdsStr", "");
            // Only page 1 is requested, with a page size of 100. Later pages are never fetched, so
            // at most one page of results comes back.
            values.Add("pageNum", "1");
            values.Add("pageSize", "100");
            // HttpPostRequest is called before the try, so any exception it throws is not caught
            // here.
            String contentStr = HttpPostRequestHelper.HttpPostRequest(url, values);
            try
            {
                JObject joRoot = (JObject)JsonConvert.DeserializeObject(contentStr);

                String statusStr = JsonHelper.GetFirstJsonValue(joRoot, "status");
                String Message = "";
                bool checkStatus = HttpPostRequestHelper.GetCheckRequest(statusStr, out Message);//基本的检验
                if (checkStatus == true)
                {
                    String listStr = JsonHelper.GetFirstJsonValue(joRoot, "data");
                    List<TorveRex.WebLableTemplateModel> labelDetailModelList = new List<TorveRex.WebLableTemplateModel>();
                    if (listStr != "")
                    {
                        JArray jaBook = JArray.Parse(listStr);
                        foreach (JObject joBook in jaBook)
                        {
                            TorveRex.WebLableTemplateModel lableDetailModel = new TorveRex.WebLableTemplateModel();
                            foreach (JProperty jp in joBook.Properties())
                            {
                                switch (jp.Name)
                                {
                                    case "templateId":
                                        lableDetailModel.MaterialId = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "templateName":
                                        lableDetailModel.MaterialName = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "materialStatus":
                                        lableDetailModel.MaterialStatus = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "thumbUrl":
                                        lableDetailModel.MaterialThumbUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                    case "templateUrl":
                                        lableDetailModel.MaterialUrl = jp.Value.ToString().Trim(new char[] { '"' });
                                        break;
                                }
                            }
                            labelDetailModelList.Add(lableDetailModel);
                        }
                    }
                    // An empty list means the search succeeded with no matches, which callers can
                    // tell apart from the null returned on failure.
                    return labelDetailModelList;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                String exceptionMessage = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exceptionMessage);
                return null;
            }
        }

        #endregion
    }
}
