using System;
using FluentResults;

namespace valtara.Business;

class Failure: Error {
    private int code;
    private string message;
    private string description;

    public Failure(int code, string message): base(message) {
        this.code = code;
        this.message = message;
    }

    public Failure(int code, string message, string description): base(message) {
        this.code = code;
        this.message = message;
        this.description = description;

    }

    public int Code { get { return code; } }
    public string Message { get { return message; } }
    public string Description { get { return description; } }

    /// <summary>
    /// 인터페이스에 표시할 메시지 반환
    /// Message의 경우 내부에서 사용하기 위한 디버그로그 성격의 내용이 있으므로 UI에서는 Description을 사용합니다.
    /// code가 0 미만일 경우 무조건 기본 메시지를 반환합니다.
    /// </summary>
    /// <returns></returns>
    public string UserMessage() {
        //code가 0 미만일 경우 무조건 기본 메시지
        string result = Code < 0 ? null : !String.IsNullOrEmpty(Description) ? Description : Message;

        if(!string.IsNullOrEmpty(result)) {
            return result;
        }
        else {
            return StringExtensions.Translate("qNqbgLqHp8jPqNrBj8TR2w==");
        }
    }

    /// <summary>
    /// Negative codes are session and token failures, so UserMessage never shows their text. These
    /// are mutable static fields, not constants.
    /// </summary>
    public static class FailureCode {
        public static int Maintain = 97; //유지
        public static int TutorialFailed = -98; //튜토리얼 실패
        /// <summary>
        /// BearerTokenExpired, TokenExpired and AuthExpired carry the same note but are separate
        /// codes, so they need separate checks.
        /// </summary>
        public static int BearerTokenExpired = -99; //bearertoken 만료(robot api 호출)
        public static int SessionExpired = -100; //createsession 만료(robot api 호출)
        public static int SessionConflict = -101; //createsession과 공존 불가(로그인-로그아웃)
        public static int TokenExpired = -102; //bearertoken 만료(robot api 호출)
        public static int ServerConnectionFailed = 888; //서버연결실패
        public static int AuthExpired = 5; //bearertoken 만료(robot api 호출)
        public static int LoginRequired = 4;
        public static int UpdateRequired = 9;
        public static int FailProgramData = -1;
        public static int UNKNOWN_ERROR = -2;
        public static int JSON_ERROR = -3;
        public static int UNEXPECTED_RESPONSE = -4;
        public static int RESPONSE_ERROR = -5;
        public static int NO_TOKEN = -6;
    }
}
