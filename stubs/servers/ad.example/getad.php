{
  "banner": {
    "1": {
      "img": "http://ad.example/banner.png",
      "url": "http://ad.example/news.html",
      "text": "おしらせ：新しい服が近日登場！"
    }
  }
}
